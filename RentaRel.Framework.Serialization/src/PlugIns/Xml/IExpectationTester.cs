/*
 * Tells whether an element name is expected now or later.
 */
namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
    public interface IExpectationTester
    {
        bool IsExpectedCurrently(string a_elementName);

        bool IsExpectedFurther(string a_elementName);
    }
}
