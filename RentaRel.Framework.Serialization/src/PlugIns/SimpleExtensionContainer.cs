/*
 * Maps the exact run-time type of each object to that one instance and hands it back on request.
 * The Builder gathers the instances, rejecting null and a second object of an already registered
 * type. Build passes its dictionary to the container, and Resolve looks types up in it, throwing
 * for any type that was not registered.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Serialization.PlugIns
{
  public sealed class SimpleExtensionContainer : IExtensionContainer
  {
    private readonly Dictionary<Type, object> m_instances;

    #region Builder
    public class Builder
    {
      private readonly Dictionary<Type, object> m_instances = new Dictionary<Type, object>();

      /// <summary>
      /// Rejestruje przekazaną instancję danego typu.
      /// </summary>
      public SimpleExtensionContainer.Builder Register(object a_instance)
      {
        if (a_instance == null)
        {
          throw new ArgumentNullException("a_instance", "Przekazany obiekt nie może być null-em.");
        }
        // The key is the concrete type from GetType, so Resolve has to ask for that exact type; a
        // base class or an interface the object implements is not found.
        Type type = a_instance.GetType();
        if (m_instances.ContainsKey(type))
        {
          throw new InvalidOperationException("Nie można rejestrować dwóch obiektów o tym samym typie.");
        }
        m_instances[type] = a_instance;

        return this;
      }

      /// <summary>
      /// Tworzy i rejestruje nową instancję typu T.
      /// </summary>
      /// <typeparam name="T">Typ rejestrowany, musi poświadczać dostępność bezparametrowego konstruktora.</typeparam>
      public SimpleExtensionContainer.Builder Register<T>() where T : new()
      {
        return Register(new T());
      }

      public SimpleExtensionContainer Build()
      {
        // The builder's dictionary is handed over, not copied, so registering after Build also
        // changes containers already built.
        return new SimpleExtensionContainer(m_instances);
      }
    }
    #endregion


    private SimpleExtensionContainer(Dictionary<Type, object> a_instances)
    {
      m_instances = a_instances;
    }

    #region IExtensionContainer Members
    public object Resolve(Type a_extensionType)
    {
      object result;
      if (!m_instances.TryGetValue(a_extensionType, out result))
      {
        throw new InvalidOperationException("W kontenerze nie zarejestrowano instancji typu " + a_extensionType.FullName);
      }
      return result;
    }

    public T Resolve<T>()
    {
      return (T)Resolve(typeof(T));
    }
    #endregion
  }
}
