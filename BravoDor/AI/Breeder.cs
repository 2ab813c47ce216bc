/*
 * Evolves a population of three-layer neural networks and stores it as XML. Breed sorts the
 * population by fitness, keeps one half and refills the other half with children made by Cross.
 * Cross picks each weight from one of two random parents and can add small random shifts. Save
 * flattens every weight and bias into one string-keyed float dictionary, plus layer sizes taken
 * from the first network. Load rebuilds networks from those same keys, so the two must keep
 * identical key formats. All random choices come from one shared static Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace BravoDor.AI
{
    public class Breeder
    {
        /// <summary>
        /// Single source for every random choice in this class: parent picks, per-weight parent
        /// choice and mutation amounts.
        /// </summary>
        private static Random rand = new Random();
        /// <summary>
        /// Bounds one mutation step: each shift adds a value in (-0.5, 0] or [0, 0.5).
        /// </summary>
        private const float MutateDelta = 0.5f;

        /// <summary>
        /// Breed the networks passed in, ordered by fitness.
        /// </summary>
        public static void Breed(List<NeuralNet> networks, bool ascending)
        {
            // startCount is where the kept half begins and also the number of parent slots; remain
            // is a quarter of the population. Example with 10 networks: startCount 5 and remain 2,
            // so indices 0-1 get mutated children, 2-3 get unmutated children, index 4 survives
            // and parents come from 5-9. For odd counts the last network is kept but never picked,
            // since parents span startCount to 2*startCount-1. With fewer than 4 networks remain
            // is 0 and the list is only reordered.
            int startCount = (networks.Count() / 2);
            int remain = networks.Count() / 4;

            // order by fitness
            List<NeuralNet> ordered = (ascending) ? networks.OrderBy(n => n.Fitness).ToList() :
                networks.OrderByDescending(n => n.Fitness).ToList();

            // first new half
            for (int i = 0; i < remain; i++)
            {
                // Ascending order puts the highest fitness last, so ascending = true keeps and
                // breeds from the upper half; false keeps the lowest values instead. Children only
                // overwrite indices below 2*remain, which never exceeds startCount, so no parent
                // slot is replaced while these loops run.
                ordered[i] = Cross(ordered[startCount + rand.Next(startCount)], ordered[startCount + rand.Next(startCount)], true);
            }

            // second new half
            for (int i = 0; i < remain; i++)
            {
                // Uses the same parent pool as the first loop but no mutation, so these children
                // differ from their parents only by recombined weights.
                ordered[remain + i] = Cross(ordered[startCount + rand.Next(startCount)], ordered[startCount + rand.Next(startCount)], false);
            }

            // The caller's list is refilled in place, so afterwards it is sorted by fitness with
            // the new children at the front.
            networks.Clear();
            networks.AddRange(ordered);
        }

        /// <summary>
        /// Builds a child with parent1's layer sizes. parent2 must have at least the same neuron
        /// and weight counts, or the indexed reads throw IndexOutOfRangeException. Neurons are
        /// walked by index i, and the same index is read from both parents.
        /// </summary>
        static NeuralNet Cross(NeuralNet parent1, NeuralNet parent2, bool mutate)
        {
            NeuralNet newNet = new NeuralNet(parent1.Inputs.Length, parent1.InternalLayer1.Length, parent1.InternalLayer2.Length, parent1.Outputs.Length);

            // internal layer 1
            int i=0;
            foreach (Neuron n in newNet.InternalLayer1)
            {
                for (int j = 0; j < n.InputWeights.Length; j++)
                {
                    // NextDouble() > 0.5 takes parent1's weight about half the time, so one child
                    // neuron usually mixes both parents; each pick passes through Mutate, which
                    // returns it unchanged.
                    n.InputWeights[j] = (rand.NextDouble() > 0.5) ? Mutate(parent1.InternalLayer1[i].InputWeights[j]) :
                        Mutate(parent2.InternalLayer1[i].InputWeights[j]);
                }

                // mutate
                if (mutate)
                {
                    // rand.Next(Length) gives 0 to Length-1 shifts, so a neuron with one weight is
                    // never mutated. Targets are drawn independently, so one weight can be hit
                    // several times and the shifts add up. For example, 7 weights may receive up
                    // to 6 shifts.
                    int mutateCount = rand.Next(n.InputWeights.Length);
                    for (int j = 0; j < mutateCount; j++)
                    {
                        n.InputWeights[rand.Next(n.InputWeights.Length)] += (rand.NextDouble() > 0.5) ? (float)rand.NextDouble() * -MutateDelta : (float)rand.NextDouble() * MutateDelta;
                    }
                }
                i++;
            }

            // internal layer 2
            i = 0;
            foreach (Neuron n in newNet.InternalLayer2)
            {
                for (int j = 0; j < n.InputWeights.Length; j++)
                {
                    n.InputWeights[j] = (rand.NextDouble() > 0.5) ? Mutate(parent1.InternalLayer2[i].InputWeights[j]) :
                        Mutate(parent2.InternalLayer2[i].InputWeights[j]);
                }

                // mutate
                if (mutate)
                {
                    // Applies the same mutation rule as layer 1 to the second layer's weights.
                    int mutateCount = rand.Next(n.InputWeights.Length);
                    for (int j = 0; j < mutateCount; j++)
                    {
                        n.InputWeights[rand.Next(n.InputWeights.Length)] += (rand.NextDouble() > 0.5) ? (float)rand.NextDouble() * -MutateDelta : (float)rand.NextDouble() * MutateDelta;
                    }
                }
                i++;
            }

            // outputs
            i = 0;
            foreach (Neuron n in newNet.Outputs)
            {
                for (int j = 0; j < n.InputWeights.Length; j++)
                {
                    n.InputWeights[j] = (rand.NextDouble() > 0.5) ? Mutate(parent1.Outputs[i].InputWeights[j]) :
                        Mutate(parent2.Outputs[i].InputWeights[j]);
                }

                // mutate
                if (mutate)
                {
                    // Output weights mutate by the same rule. The output bias chosen just after is
                    // inherited from one parent and is never shifted.
                    int mutateCount = rand.Next(n.InputWeights.Length);
                    for (int j = 0; j < mutateCount; j++)
                    {
                        n.InputWeights[rand.Next(n.InputWeights.Length)] += (rand.NextDouble() > 0.5) ? (float)rand.NextDouble() * -MutateDelta : (float)rand.NextDouble() * MutateDelta;
                    }
                }

                // bias
                n.Bias = (rand.NextDouble() > 0.5) ? Mutate(parent1.Outputs[i].Bias) :
                    Mutate(parent2.Outputs[i].Bias);

                i++;
            }


            return newNet;
        }

        /// <summary>
        /// Identity step applied to every inherited weight and output bias; all random change comes
        /// from the explicit shift loops in Cross.
        /// </summary>
        static float Mutate(float p)
        {
            return p;
        }

        /// <summary>
        /// Returns true on success, and also for an empty list, in which case no file is written.
        /// Any exception while building or writing gives false. Only networks[0]'s layer sizes are
        /// recorded, and Load applies them to every network, so all networks must share that shape.
        /// </summary>
        public static bool Save(IList<NeuralNet> networks, string fileName)
        {
            try
            {
                if (networks.Count() > 0)
                {
                    // networks
                    int nIndex = 0;

                    // weights
                    int wIndex = 0;

                    // internal neurons
                    int intNeuronIndex = 0;

                    // all the network weights
                    SerializableDictionary<string, float> allWeights = new SerializableDictionary<string, float>();

                    // loop networks
                    foreach (NeuralNet n in networks)
                    {
                        // internal layer 1 - weights
                        foreach (Neuron intNeuron in n.InternalLayer1)
                        {
                            foreach (float w in intNeuron.InputWeights)
                            {
                                // Keys join indices without padding. For example, network 0,
                                // layer-1 neuron 2, weight 3 gives Net0IntNode12Weight3, and the
                                // literal text between the numbers keeps keys distinct. Load
                                // rebuilds these exact strings, so any change here must be
                                // mirrored there.
                                allWeights["Net" + nIndex + "IntNode1" + intNeuronIndex + "Weight" + wIndex] = w;
                                wIndex++;
                            }
                            allWeights["Net" + nIndex + "IntNode1" + intNeuronIndex + "Bias"] = intNeuron.Bias;
                            // Counters reset after each neuron and each layer, so weight and
                            // neuron numbering restarts at 0 in each scope.
                            wIndex = 0;
                            intNeuronIndex++;
                        }

                        intNeuronIndex = 0;

                        // internal layer 2 - weights
                        foreach (Neuron intNeuron in n.InternalLayer2)
                        {
                            foreach (float w in intNeuron.InputWeights)
                            {
                                allWeights["Net" + nIndex + "IntNode2" + intNeuronIndex + "Weight" + wIndex] = w;
                                wIndex++;
                            }
                            allWeights["Net" + nIndex + "IntNode2" + intNeuronIndex + "Bias"] = intNeuron.Bias;
                            wIndex = 0;
                            intNeuronIndex++;
                        }

                        intNeuronIndex = 0;

                        // outputs weights
                        foreach (Neuron intNeuron in n.Outputs)
                        {
                            foreach (float w in intNeuron.InputWeights)
                            {
                                allWeights["Net" + nIndex + "OutNode" + intNeuronIndex + "Weight" + wIndex] = w;
                                wIndex++;
                            }
                            allWeights["Net" + nIndex + "OutNode" + intNeuronIndex + "Bias"] = intNeuron.Bias;
                            wIndex = 0;
                            intNeuronIndex++;
                        }

                        intNeuronIndex = 0;
                        nIndex++;
                    }

                    // record number of networks
                    allWeights["NetworkCount"] = nIndex;

                    // record network structure 
                    allWeights["InputCount"] = networks[0].Inputs.Count();
                    // Layer sizes are stored as floats in the same dictionary and cast back to int
                    // by Load.
                    allWeights["Internal1Count"] = networks[0].InternalLayer1.Count();
                    allWeights["Internal2Count"] = networks[0].InternalLayer2.Count();
                    allWeights["OutputCount"] = networks[0].Outputs.Count();

                    // save
                    XmlTextWriter xtw = new XmlTextWriter(fileName, Encoding.Default);
                    // The dictionary is wrapped in a single Networks root element; Load advances
                    // its reader with one Read before ReadXml, so both sides depend on this
                    // wrapper.
                    xtw.WriteStartElement("Networks");
                    allWeights.WriteXml(xtw);
                    xtw.WriteEndElement();

                    xtw.Flush();
                    // Flush then Close writes out buffered XML and releases the file.
                    xtw.Close();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the population written by Save. The whole list is built before returning, so
        /// file and format errors surface on this call. A missing weight or bias key makes the
        /// dictionary indexer throw, and the catch rethrows it unchanged.
        /// </summary>
        public static IEnumerable<NeuralNet> Load(string fileName)
        {
            try
            {
                List<NeuralNet> networks = new List<NeuralNet>();
                SerializableDictionary<string, float> allWeights = new SerializableDictionary<string, float>();

                using FileStream fs = new FileStream(fileName, FileMode.Open);
                XmlTextReader xtr = new XmlTextReader(fs);
                // With no resolver set, the reader does not fetch external DTDs or entities named
                // in the file.
                xtr.XmlResolver = null;

                xtr.Read();
                allWeights.ReadXml(xtr);

                // Missing header keys fall back to fixed defaults (100 networks, sizes 7, 6, 4,
                // 3); the casts truncate the stored floats to int.
                int netCount = (allWeights.ContainsKey("NetworkCount")) ? (int)allWeights["NetworkCount"] : 100;
                int inputCount = (allWeights.ContainsKey("InputCount")) ? (int)allWeights["InputCount"] : 7;
                int internalCount1 = (allWeights.ContainsKey("Internal1Count")) ? (int)allWeights["Internal1Count"] : 6;
                int internalCount2 = (allWeights.ContainsKey("Internal2Count")) ? (int)allWeights["Internal2Count"] : 4;
                int outputCount = (allWeights.ContainsKey("OutputCount")) ? (int)allWeights["OutputCount"] : 3;

                // loop networks
                for (int n = 0; n < netCount; n++)
                {
                    NeuralNet newNet = new NeuralNet(inputCount, internalCount1, internalCount2, outputCount);

                    // Assumes each layer-1 neuron holds inputCount weights, each layer-2 neuron
                    // one weight per layer-1 neuron and each output one per layer-2 neuron. Unlike
                    // Cross, biases are restored for all three layers.
                    for (int i = 0; i < internalCount1; i++)
                    {
                        for (int j = 0; j < inputCount; j++)
                        {
                            newNet.InternalLayer1[i].InputWeights[j] = allWeights["Net" + n + "IntNode1" + i + "Weight" + j];
                        }
                        newNet.InternalLayer1[i].Bias = allWeights["Net" + n + "IntNode1" + i + "Bias"];
                    }

                    for (int i = 0; i < internalCount2; i++)
                    {
                        for (int j = 0; j < internalCount1; j++)
                        {
                            newNet.InternalLayer2[i].InputWeights[j] = allWeights["Net" + n + "IntNode2" + i + "Weight" + j];
                        }
                        newNet.InternalLayer2[i].Bias = allWeights["Net" + n + "IntNode2" + i + "Bias"];
                    }

                    for (int i = 0; i < outputCount; i++)
                    {
                        for (int j = 0; j < internalCount2; j++)
                        {
                            newNet.Outputs[i].InputWeights[j] = allWeights["Net" + n + "OutNode" + i + "Weight" + j];
                        }
                        newNet.Outputs[i].Bias = allWeights["Net" + n + "OutNode" + i + "Bias"];
                    }

                    networks.Add(newNet);
                }

                xtr.Close();

                return networks;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
