/*
 * Loads a parse definition from the XML file given second, runs ParseManager.Parse over the text
 * of the page given first, then prints the definition's result, each record, the manager's errors
 * and the page metadata. The exit code is 2 for a usage error, 0 when the definition reports a
 * valid parse and 1 otherwise.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WeldeMex.WelleRix;
using WeldeMex.WelleRix.Types;

namespace WelleRix.Example
{
    /// <summary>
    /// Parses a product page with a parse definition and prints what was found:
    /// mono WelleRix.Example.exe page.html definition.xml
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: WelleRix.Example.exe <page.html> <definition.xml>");
                return 2;
            }
            ParseDefinition definition;
            using (var reader = File.OpenRead(args[1]))
            {
                // XmlSerializer throws InvalidOperationException when the file does not
                // deserialize as a ParseDefinition, and nothing catches it here, so the program
                // stops with that exception.
                definition = (ParseDefinition)new XmlSerializer(typeof(ParseDefinition)).Deserialize(reader);
            }
            var manager = new ParseManager();
            manager.Parse(File.ReadAllText(args[0]), definition);

            Console.WriteLine($"Definition '{definition.ParseDefinitionName}' parsed: {definition.ValidParse}");
            foreach (var record in definition.ParseDefinitionRecords)
            {
                // The -16 alignment left-aligns each field name in a 16-character column, and a
                // record whose ValidParse is false prints "(not found)" instead of its content.
                Console.WriteLine($"  {record.ParseDefinitionField,-16} {(record.ValidParse ? record.VerifiedParsedContent : "(not found)")}");
            }
            foreach (var error in manager.GetParseErrors)
            {
                Console.WriteLine($"  error: {error.ParseFieldType} {error.ParseErrorDescription}");
            }
            var content = manager.GetParsedContent._ParsedContentData;
            Console.WriteLine("Page metadata:");
            Console.WriteLine($"  title        {content.HtmlTitle}");
            Console.WriteLine($"  description  {content.MetaDescription}");
            Console.WriteLine($"  keywords     {content.MetaKeywords}");
            Console.WriteLine($"  og:title     {content.OpenGraphTitle}");
            Console.WriteLine($"  og:image     {content.OpenGraphImage}");
            Console.WriteLine($"  canonical    {content.CanonicalUrl}");
            return definition.ValidParse ? 0 : 1;
        }
    }
}
