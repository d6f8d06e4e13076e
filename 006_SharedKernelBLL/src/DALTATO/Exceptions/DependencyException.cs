/*
 * Exception type with an empty and a message constructor; GetProblem has no case for it, so it
 * gets status 500.
 */
using System;

namespace DALTATO.Exceptions
{
    public class DependencyException : Exception
    {
        public DependencyException()
        {
        }

        public DependencyException(string message)
            : base(message)
        {
        }
    }
}
