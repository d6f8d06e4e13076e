/*
 * Exception type with an empty and a message constructor; the base controller's GetProblem answers
 * it with 404.
 */
using System;

namespace DALTATO.Exceptions
{
    public class NotExistException : Exception
    {
        public NotExistException()
        {
        }

        public NotExistException(string message)
            : base(message)
        {
        }
    }
}
