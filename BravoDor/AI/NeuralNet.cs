/*
 * Holds a feed-forward network of three neuron layers fed from a float array, plus a fitness score
 * that the class itself never changes after construction. The constructor builds each neuron with
 * the size of the layer before it. Init seeds every neuron from one shared Random, and Update
 * pushes values forward layer by layer. Callers fill Inputs, call Update, then read each output
 * neuron's Output.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BravoDor.AI
{
    public class NeuralNet
    {
        #region Properties

        public float[] Inputs { get; set; }
        public Neuron[] InternalLayer1 { get; private set; }
        public Neuron[] InternalLayer2 { get; private set; }
        public Neuron[] Outputs { get; private set; }
        public float Fitness { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Each layer is built from the previous layer's count: NeuralNet(3, 5, 4, 2) gives layer-1
        /// neurons built with 3, layer-2 neurons with 5 and outputs with 4.
        /// </summary>
        public NeuralNet(int inputCount, int internal1Count, int internal2Count, int outputCount)
        {
            Inputs = new float[inputCount];

            InternalLayer1 = new Neuron[internal1Count];
            for (int i = 0; i < internal1Count; i++)
                InternalLayer1[i] = new Neuron(inputCount);

            InternalLayer2 = new Neuron[internal2Count];
            for (int i = 0; i < internal2Count; i++)
                InternalLayer2[i] = new Neuron(internal1Count);

            Outputs = new Neuron[outputCount];
            for (int i = 0; i < outputCount; i++)
                Outputs[i] = new Neuron(internal2Count);

            Fitness = 0;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The order is required: each layer reads the Output values its predecessor has just
        /// computed in this same call.
        /// </summary>
        public void Update()
        {
            foreach (var n in InternalLayer1)
                n.Update(Inputs);

            foreach (var n in InternalLayer2)
                n.Update(InternalLayer1.Select(x => x.Output));

            foreach (var n in Outputs)
                n.Update(InternalLayer2.Select(x => x.Output));
        }

        public void Init(Random rand)
        {
            foreach (var n in InternalLayer1)
                n.Init(rand);

            foreach (var n in InternalLayer2)
                n.Init(rand);

            foreach (var n in Outputs)
                n.Init(rand);
        }

        #endregion

    }
}
