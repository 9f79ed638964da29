/*
 * An exception type with the usual three constructors: none, a message, or a message plus an inner
 * exception, each passed on to the base.
 */
using System;

namespace TaldeNex.Neurons.Framework
{
    public class DuplicateRegistrationException : Exception
    {
        public DuplicateRegistrationException()
        {
        }

        public DuplicateRegistrationException(string message)
            : base(message)
        {
        }

        public DuplicateRegistrationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
