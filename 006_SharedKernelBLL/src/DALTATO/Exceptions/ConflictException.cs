/*
 * Exception type with an empty and a message constructor; GetProblem in the base controller
 * answers it with 409 Conflict.
 */
using System;

namespace DALTATO.Exceptions
{
    public class ConflictException : Exception
    {
        public ConflictException()
        {
        }

        public ConflictException(string message)
            : base(message)
        {
        }
    }
}
