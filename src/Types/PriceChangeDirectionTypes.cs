/*
 * Price change directions, serialized under an XML namespace; Filler0 holds 0, so Increase is 1.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{
    [Serializable, XmlRootAttribute(Namespace = "www.shopwatch.example")]
    public enum PriceChangeDirectionTypes
    {
        Filler0,
        Increase,
        Decrease,
        NoChange
    }
}
