/*
 * Exception type that holds only a message, passed on to Exception.
 */
using System;

namespace WeldeMex.WelleRix.Types
{
    public class LocalStockCrawlerFailedParseException : Exception
    {
        public LocalStockCrawlerFailedParseException(string message) : base(message)
        {

        }
    }
}
