/*
 * The error raised while loading the model. A part that catches a model error from a part inside
 * it wraps that error with itself, so the message names the chain of parts from the outermost down
 * to the one that failed, then the innermost message: Project(P) > Cube(C): message.
 */
using System;

namespace JaldeDor.InstantCube.Model
{
    public class ModelErrorException : Exception
    {
        public ModelErrorException(object part, string message)
            : base(string.Format("{0}: {1}", part, message))
        {
        }

        public ModelErrorException(object part, ModelErrorException inner)
            : base(string.Format("{0} > {1}", part, inner.Message), inner)
        {
        }
    }
}
