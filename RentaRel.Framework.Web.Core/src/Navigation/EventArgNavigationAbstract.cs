/*
 * Stores navigation event arguments in ASP.NET view state or in a ControlState and reads them
 * back. Types marked with StringSerializableAttribute are flattened by their SerializeToString
 * override into one string joined with StringSerialization.Seperator, and they are rebuilt by
 * DeserializeFromString on a new instance. Unmarked types are stored as the object itself. The
 * stored form depends on the instance's runtime type, while reading depends on T, so both must
 * agree on the attribute.
 */
using System;
using System.Linq;
using System.Web.UI;
using RentaRel.Framework.Web.Core.Navigation.PageNavigator;
using RentaRel.Framework.Web.Core.Attributes;

namespace RentaRel.Framework.Web.Core.Navigation
{
    [Serializable]
    public abstract class EventArgNavigationAbstract : EventArgs
    {
        #region Public Methods
        protected abstract string[] SerializeToString(params string[] additionalProperties);

        protected abstract object DeserializeFromString<T>(String[] serializedData, out String[] restData)
            where T : EventArgNavigation,new();

        public void Serialize(System.Web.UI.StateBag viewState, string key)
        {
            viewState[key] = Serialize() ?? this;
        }

        public void Serialize(PageNavigator.ControlState state, string key)
        {
            // ControlState rejects a second add under the same key with a different value, so
            // serializing twice to one key needs equal results.
            state.AddStateItem(key, Serialize() ?? this);
        }

        public static T Deserialize<T>(StateBag viewState, string key)
                                                        where T : EventArgNavigation, new()
        {
            return Deserialize<T>(viewState[key]);
        }

        public static T Deserialize<T>(ControlState controlState, string key)
                                                                where T : EventArgNavigation, new()
        {
            return Deserialize<T>(controlState.GetStateItem(key));
        }
        #endregion


        #region Private methods

        private object Serialize() 
        {
            if (!StringSerializableAttribute.IsStringSerializable(this))
                return null;
            
            return String.Join(StringSerialization.Seperator, SerializeToString());
            
        }

        private static T Deserialize<T>(object obj)
            where T : EventArgNavigation, new()
        {
            if (StringSerializableAttribute.IsStringSerializable<T>())
            {
                string serialized = (string)obj;

                // A null or empty stored value yields default(T), which is null for these class
                // types.
                if (String.IsNullOrEmpty(serialized))
                    return default(T);

                // StringSplitOptions.None keeps empty fields, so an empty CommandName or RowIndex
                // still holds its slot and later fields stay at their fixed positions.
                String[] splitted = serialized.Split(new string[] { StringSerialization.Seperator }, StringSplitOptions.None);
                String[] rest;

                return (T)new T().DeserializeFromString<T>(splitted, out rest);
            }
            else
            {
                return (T)obj;
            }
        }
        #endregion 
    }
}
