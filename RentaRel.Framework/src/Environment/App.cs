/*
 * Finds and lazily builds one process-wide App implementation by reflecting over the assemblies
 * loaded in the current AppDomain. Instance reads a field of a nested class whose static
 * constructor calls CreateInstance, so the search runs on the first read of Instance. The first
 * pass takes the first App subclass without SingletonFor in load order. Only if there is none does
 * a second pass take a subclass whose SingletonFor matches. For the chosen type, a static factory
 * method wins over the public parameterless constructor.
 */
namespace RentaRel.Framework.Environment
{
  public abstract class App
  {
    /// <summary>
    /// Pobiera katalog bazowy, w którym jest plik aplikacji
    /// </summary>
    public string GetCodeBaseDir()
    {
      // A Windows code base is "file:///C:/..."; elsewhere the path after "file://" starts with "/".
      return System.IO.Path.GetDirectoryName(GetType().Assembly.CodeBase.Replace("file:///", System.IO.Path.DirectorySeparatorChar == '/' ? "/" : string.Empty));
    }
    /// <summary>
    /// Keeping the instance in a separate nested class with an explicit static constructor delays
    /// CreateInstance until Instance is first read, rather than when App's own statics are touched.
    /// The runtime's type-initializer lock runs creation once even with concurrent callers.
    /// </summary>
    private static class InstanceCreationSepartor
    {
      static InstanceCreationSepartor()
      {
        Sm_lazyInitializedInstance = CreateInstance();
      }

      internal static readonly App Sm_lazyInitializedInstance;
    }

    public static App Instance
    {
      get
      {
        return InstanceCreationSepartor.Sm_lazyInitializedInstance;
      }
    }

    private static App CreateInstance()
    {
      // sprawdzenie czy nie wszedł tu z CreateInstance (np. do atrybutów)
      var st = new System.Diagnostics.StackTrace();
      // Starting at frame 1 skips this call itself. Another App.CreateInstance frame deeper in the
      // stack means creation is being re-entered, and that nested call returns null instead of
      // searching again.
      for (var i = 1; i < st.FrameCount; i++)
      {
        var frame = st.GetFrame(i);
        if (frame.GetMethod().Name == "CreateInstance"
            && frame.GetMethod().DeclaringType == typeof(App))
          return null;
      }

      // Overwritten with each assembly whose types load. If the first pass finds nothing, it holds
      // the FullName of the last such assembly, which the second pass compares against
      // SingletonFor targets.
      string mainAssemblyName = null;
      // zamierzona implementacja
      foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
      {
        System.Type[] types = null;
        // Assemblies whose types cannot be loaded are skipped rather than failing the whole
        // search.
        try
        {
          types = assembly.GetTypes();
        }
        catch (System.TypeLoadException) { }
        catch (System.Reflection.ReflectionTypeLoadException) { }
        if (types != null)
        {
          mainAssemblyName = assembly.FullName;
          foreach (var type in types)
          {
            // The first App subclass in assembly load order without SingletonFor is used.
            if (type.IsClass && type.IsSubclassOf(typeof(App)) && !type.IsDefined(typeof(SingletonForAttribute), false))
            {
              // singleton z metody GetInstance
              {
                var instance = FindGetInstance(type);
                if (instance != null)
                  return (App)instance;
              }

              {
                // Only a public constructor with no parameters qualifies. A chosen subclass with
                // only parameterised or non-public constructors makes the search throw instead of
                // trying the next candidate.
                var defaultCtor = type.GetConstructor(new System.Type[] { });
                // jeśli nie ma konstruktora bezparametrowego to rzuć wyjątkiem
                if (defaultCtor == null)
                  throw new System.Reflection.TargetException(
                    "Implementacja zależności biblioteki (" + type.FullName
                    + ") musi posiadać publiczny bezparametrowy konstruktor!");

                // utworzenie i zwrócenie instancji
                return defaultCtor.Invoke(null) as App;
              }
            }
          }
        }
      }
      // szukamy dalej
      foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
      {
        System.Type[] types = null;
        try
        {
          types = assembly.GetTypes();
        }
        catch (System.TypeLoadException) { }
        catch (System.Reflection.ReflectionTypeLoadException) { }
        if (types != null)
        {
          foreach (var type in types)
          {
            if (type.IsClass
              && type.IsSubclassOf(typeof(App))
              && IsImplementationForAssembly(type, mainAssemblyName))
            {
              // singleton z metody GetInstance
              {
                var instance = FindGetInstance(type);
                if (instance != null)
                  return (App)instance;
              }

              {
                var defaultCtor = type.GetConstructor(new System.Type[] { });
                // jeśli nie ma konstruktora bezparametrowego to rzuć wyjątkiem
                if (defaultCtor == null)
                  throw new System.Reflection.TargetException(
                    "Implementacja zależności biblioteki (" + type.FullName
                    + ") musi posiadać publiczny bezparametrowy konstruktor!");

                // utworzenie i zwrócenie instancji
                return defaultCtor.Invoke(null) as App;
              }
            }
          }
        }
      }

      throw new System.Reflection.TargetException(
        "No mogę znaleźć implementacji zależności bibliotek (podklasy RentaRel.Framework.Environment.App)!");
    }

    protected App()
    {
    }

    /// <summary>
    /// Takes the first public static method whose return type is exactly a_type and whose name
    /// contains "Instance", and invokes it with no arguments, so that method must take no
    /// parameters. A null result lets the caller fall back to the constructor.
    /// </summary>
    private static object FindGetInstance(System.Type a_type)
    {
      foreach (var pair in a_type.GetMethods())
      {
        if (pair.IsStatic && pair.ReturnType == a_type
          && pair.Name.IndexOf("Instance", System.StringComparison.Ordinal) >= 0)
          return pair.Invoke(null, null);
      }
      return null;
    }

    private static bool IsImplementationForAssembly(System.Type a_type, string a_strAssemblyName)
    {
      foreach (var attr in a_type.GetCustomAttributes(typeof(SingletonForAttribute), false))
      {
        var attrx = attr as SingletonForAttribute;
        if (attrx == null)
          continue;
        // A SingletonFor without a target name matches any assembly; otherwise the name must equal
        // the given assembly full name exactly.
        if (attrx.TargetAssemblyName == null
          || attrx.TargetAssemblyName == a_strAssemblyName)
          return true;
      }
      return false;
    }
  }

  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class SingletonForAttribute : System.Attribute
  {
    public string TargetAssemblyName { get; private set; }

    public SingletonForAttribute() { }
    public SingletonForAttribute(string a_targetAssemblyName)
    {
      TargetAssemblyName = a_targetAssemblyName;
    }
  }

  [System.AttributeUsage(System.AttributeTargets.Class)]
  public sealed class SingletonForNUnit : SingletonForAttribute
  {
    public SingletonForNUnit()
      : base("NUnit")
    {
    }
  }
}
