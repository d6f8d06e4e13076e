/*
 * Exception type with an empty and a message constructor; the base controller's GetProblem answers
 * it with 400.
 */
using System;

namespace DALTATO.Exceptions
{
    public class CustomException : Exception
    {
        public CustomException()
        {
        }

        public CustomException(string message)
            : base(message)
        {
        }
    }
}
