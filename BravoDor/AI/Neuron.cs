/*
 * Models a single sigmoid neuron. Init fills the bias and one weight per input with random values.
 * Update turns an input sequence into Output by weighting the inputs, summing them, adding the
 * bias and squashing the result into (0, 1).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravoDor.AI
{
    public class Neuron
    {
        public Neuron(int inputs)
        {
            InputWeights = new float[inputs];
        }

        private float[] inputWeights;
        public float[] InputWeights
        {
            get { return inputWeights; }
            set { inputWeights = value; }
        }

        private float bias;
        public float Bias
        {
            get { return bias; }
            set { bias = value; }
        }

        private float output;
        public float Output
        {
            get { return output; }
            set { output = value; }
        }


        public void Update(IEnumerable<float> inputs)
        {
            // Count() enumerates the inputs once and the loop below enumerates them again, so the
            // sequence must yield the same values both times. A length mismatch throws instead of
            // indexing past the weights.
            if(inputs.Count() != InputWeights.Length)
            {
                throw new InvalidOperationException("Inputs does not match the number of input weights");
            }
            var weightedSum = 0f;
            var i = 0;
            foreach(var input in inputs)
            {
                weightedSum += input * InputWeights[i];
                i++;
            }
            Output = Sigmoid(weightedSum + Bias);
        }

        public static float Sigmoid(float x)
        {
            return (float)(1 / (1 + Math.Exp(-x)));
        }
        private float Derivative(float x)
        {
            float v = Sigmoid(x);
            return v * (1 - v);
        }


        public void Init(Random rand)
        {
            // rand.Next(100000) gives 0 to 99999, so subtracting 50000 and dividing by 50000
            // yields values from -1 up to just under 1.
            Bias = (rand.Next(100000) - 50000) / (float)50000;

            for (int i = 0; i < InputWeights.Length; i++)
            {
                InputWeights[i] = (rand.Next(100000) - 50000) / (float)50000;
            }
        }




    }
}
