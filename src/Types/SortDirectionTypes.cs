/*
 * Sort directions for XML serialization; filler0 takes 0, making Asc 1 and Desc 2.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{
    [Serializable, XmlRootAttribute(Namespace = "www.shopwatch.example")]
    public enum SortDirectionTypes
    {
        filler0,
        Asc,
        Desc
    }
}
