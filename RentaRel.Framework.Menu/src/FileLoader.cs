using System.IO;

namespace RentaRel.Framework.Menu
{
    /// <summary>
    /// Wczytuje dane Menu do serializacji
    /// </summary>
    class FileLoader : IMenuLoader<string>
    {
        /// <summary>
        /// Jako argument przyjmuje ścieżkę do pliku z danymi serializowanymi
        /// </summary>        
        /// <returns>Menu</returns>
        public Menu LoadMenu(string a_param)
        {
            // The key must be a file path; a key that is not a string reaches here as null through
            // the object overload.
            string strSerializedData = File.ReadAllText(a_param);
            Menu oResult = Serializer.Deserialize(strSerializedData);

            // The collection returned by FilterData replaces the menu items.
            if (RenderConstraint != null)
                oResult.Items = RenderConstraint.FilterData(oResult.Items);

            return oResult;
        }

        /// <summary>
        /// Routes the untyped call from the cache to the string overload.
        /// </summary>
        public Menu LoadMenu(object a_param)
        {
            return LoadMenu(a_param as string);
        }

        public IMenuSerializer Serializer { get; set; }

        public IMenuRenderConstraint RenderConstraint { get; set; }
    }
}
