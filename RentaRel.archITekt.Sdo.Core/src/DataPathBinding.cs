/*
 * Pairs a target object with a path string.
 */
namespace RentaRel.archITekt.Sdo.Core
{
    public class DataPathBinding
    {
        public object Target { get; set; }
        public string Path { get; set; }
    }
}
