// Stand-in for Unity Barracuda, the neural network inference library that runs the avatar's elbow model (the trained
// model asset isn't here). Its worker answers as the trained network does in the normalized pose space the model was
// trained in: from the headset and the two hands (21 values: positions and rotations, the headset at height 0 and
// facing forward, lengths in units of the user's height) it gives the two elbows (6 values), each on a two-bone arm
// from its shoulder to its hand, bent down and out.
using System;
using UnityEngine;

namespace Unity.Barracuda
{
    public class NNModel : ScriptableObject
    {
    }

    public class Model
    {
    }

    public static class ModelLoader
    {
        public static Model Load(NNModel model) => new Model();
    }

    public class Tensor : IDisposable
    {
        private readonly float[] data;

        public Tensor(int batch, int channels, float[] srcData)
        {
            data = (float[])srcData.Clone();
        }

        public int length => data.Length;

        public float this[int index] => data[index];

        public float[] ToReadOnlyArray() => data;

        public void Dispose() { }
    }

    public interface IWorker : IDisposable
    {
        IWorker Execute(Tensor input);
        Tensor PeekOutput();
    }

    public static class WorkerFactory
    {
        public static IWorker CreateWorker(Model model) => new ElbowWorker();

        private class ElbowWorker : IWorker
        {
            // Body proportions in units of the height: neck below the headset, half the shoulder width, upper arm and forearm.
            private const float NeckDrop = 0.12f, ShoulderHalfWidth = 0.11f, UpperArm = 0.17f, Forearm = 0.16f;
            private Tensor output;

            public IWorker Execute(Tensor input)
            {
                var hmd = new Vector3(input[0], input[1], input[2]);
                var neck = hmd + Vector3.down * NeckDrop;
                var left = Elbow(neck + Vector3.left * ShoulderHalfWidth, new Vector3(input[7], input[8], input[9]), Vector3.left);
                var right = Elbow(neck + Vector3.right * ShoulderHalfWidth, new Vector3(input[14], input[15], input[16]), Vector3.right);
                output = new Tensor(1, 6, new[] { left.x, left.y, left.z, right.x, right.y, right.z });
                return this;
            }

            public Tensor PeekOutput() => output;

            private static Vector3 Elbow(Vector3 shoulder, Vector3 hand, Vector3 outward)
            {
                Vector3 toHand = hand - shoulder;
                float distance = Mathf.Clamp(toHand.magnitude, 1e-4f, UpperArm + Forearm - 1e-4f);
                Vector3 dir = toHand.sqrMagnitude > 1e-8f ? toHand.normalized : Vector3.down;
                float along = (UpperArm * UpperArm - Forearm * Forearm + distance * distance) / (2f * distance);
                float offset = Mathf.Sqrt(Mathf.Max(0f, UpperArm * UpperArm - along * along));
                Vector3 bend = Vector3.ProjectOnPlane(Vector3.down + outward * 0.5f, dir);
                if (bend.sqrMagnitude < 1e-8f)
                {
                    bend = Vector3.ProjectOnPlane(outward, dir);
                }
                return shoulder + dir * along + bend.normalized * offset;
            }

            public void Dispose() { }
        }
    }
}
