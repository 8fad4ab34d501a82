namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Serializator Menu, jednocześnie serializuje do i z objektu, powinno się
    /// przechowywać stan Menu do przechowywania.
    /// </summary>
    public interface IMenuSerializer
    {
        /// <summary>
        /// Serializuje dane Menu
        /// </summary>
        /// <param name="a_items">Objekt Menu</param>
        /// <returns>Objekt Serializacyjny</returns>
        object Serialize(Menu a_items);

        /// <summary>
        /// Desrializuje dane Menu
        /// </summary>
        /// <param name="a_data">Dane Serializacyjny</param>
        /// <returns>Objekt Menu</returns>
        Menu Deserialize(object a_data);
    }
}
