/*
 * Exception type that carries only a message, passed to Exception.
 */
using System;


namespace WeldeMex.WelleRix.Types
{
    public class AmazonPossiblyBlockedException : Exception
    {
        public AmazonPossiblyBlockedException(string message) :base(message)
        {

        }
    }
}
