/*
 * Exception carrying only a caller-supplied message, passed straight to the base Exception
 * constructor.
 */
using System;

namespace WeldeMex.WelleRix.Types
{
    public class AmazonProductMatchIDProductIDMismatchException : Exception
    {
        public AmazonProductMatchIDProductIDMismatchException(string message) :base(message)
        {

        }
    }
}
