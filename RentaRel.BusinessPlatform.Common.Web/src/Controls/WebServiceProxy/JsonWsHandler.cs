using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RentaRel.BusinessPlatform.Common.Web.Controls.Errors;
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy
{
    /// <summary>
    /// Odpowiada za obsługę klasy serwisu json'owego.
    /// </summary>
    public class JsonWsHandler
    {
        /// <summary>
        /// Adnotacja serwisu.
        /// </summary>
        JsonServiceAttribute m_oServiceAttribute;

        /// <summary>
        /// Instancja obiektu obsługującego.
        /// </summary>
        object m_oInstance;

        /// <summary>
        /// Slownik metod obsługiwanej klasy.
        /// </summary>
        Dictionary<string, JsonWsMethodHandler> m_dictMethods;

        /// <summary>
        /// Metoda pobierająca instancję obiektu obsługującego.
        /// </summary>
        /// <returns> Instancja obiektu obsługującego. </returns>
        public object GetInstance()
        {
            if (m_oInstance == null)
            {
                throw new ArgumentException(CommonWeb.ObiektObslugujacyNieZostalZainicjowany);
            }
            return m_oInstance;
        }

        /// <summary>
        /// Metoda ustawiająca instancję obiektu obsługującego.
        /// </summary>
        /// <param name="a_value"> Instancja obiektu obslugujacego. </param>
        public void SetInstance(object a_value)
        {
            // A null value fails this check and then throws NullReferenceException while building
            // the message.
            if( ! this.Class.IsInstanceOfType(a_value))
            {
                throw new FormatException(string.Format(CommonWeb.PrzekazanyObiektJestTypu0INieJestInstancjaTypu1, a_value.GetType().FullName, Class.FullName));
            }

            m_oInstance = a_value;
        }

        /// <summary>
        /// Klasa serwisu.
        /// </summary>
        public Type Class { get; }

        /// <summary>
        /// Nazwa serwisu.
        /// </summary>
        public string JsonName => m_oServiceAttribute.Name;

        /// <summary>
        /// Namespace serwisu.
        /// </summary>
        public string JsonNamespace => m_oServiceAttribute.Namespace;

        /// <summary>
        /// Słownik metod serwisu.
        /// </summary>
        public Dictionary<string, JsonWsMethodHandler> Methods => m_dictMethods ?? (m_dictMethods = GetMethods());

        /// <summary>
        /// Konstruktor zapewniający obsługę klasy serwisu.
        /// </summary>
        /// <param name="a_strClasspath"> typ obsługującej klasy serwisu json'owego.</param>
        public JsonWsHandler(string a_strClasspath): this(a_strClasspath, new object[0])
        {
           
        }

        /// <summary>
        /// Konstruktor zapewniający obsługę klasy serwisu.
        /// </summary>
        /// <param name="a_strClasspath"> typ obsługującej klasy serwisu json'owego.</param>
        /// <param name="a_arrConstructorParams">Parametry konstruktora klasy obsługującej. W przypadku braku przekazania wartości - instancja obsługująca nie jest automatycznie tworzona.</param>
        public JsonWsHandler(string a_strClasspath, object[] a_arrConstructorParams)
        {
            /** Pozyskanie typu klasy serwisu. **/
            this.Class = Type.GetType(a_strClasspath);
            // Type.GetType needs an assembly-qualified name for types outside the calling assembly
            // and mscorlib.
            if (this.Class == null)
            {
                throw new ArgumentException(string.Format(CommonWeb.Typ0NieZostalZnaleziony, a_strClasspath));
            }

            /** Pozyskanie adnotacji serwisu. **/
            var serviceAttribute = (JsonServiceAttribute[]) (this.Class.GetCustomAttributes(typeof(JsonServiceAttribute), true));
            if (serviceAttribute.Length == 0)
            {
                throw new ArgumentException(string.Format(CommonWeb.Klasa0NieJestSerwisemJson, this.Class.FullName));
            }

            /** Jeżeli uda się pozyskać instancję obsługującą - instancjalizujemy zmienną prywatną w obiekcie. **/
            this.m_oServiceAttribute = serviceAttribute[0];
            // Null means the caller supplies the instance later; an empty array (the one-argument
            // constructor) invokes the parameterless constructor.
            if (a_arrConstructorParams != null)
            {
                /** utworzenie instancji obiektu obsługującego. **/
                this.m_oInstance = GetInstance(a_arrConstructorParams);
            }
        }

        /// <summary>
        /// Konstruktor zapewniający obsługę klasy serwisu.
        /// </summary>
        /// <param name="a_strClasspath"> typ obsługującej klasy serwisu json'owego.</param>
        /// <param name="a_oServantInstance">Instancja obiektu obsługującego. W przypadku braku przekazania wartości - instancja obsługująca nie jest automatycznie tworzona.</param>
        public JsonWsHandler(string a_strClasspath, object a_oServantInstance) : this(a_strClasspath, null)
        {
            // Runs after the chained constructor has validated the class and skipped creating an
            // instance.
            if ( ! this.Class.IsInstanceOfType(a_oServantInstance))
            {
                throw new ArgumentException(string.Format(CommonWeb.ObiektObslugujacyNieJestInstancjaKlasy0, this.Class.FullName));
            }
            this.m_oInstance = a_oServantInstance;
        }

        /// <summary>
        /// Metoda służąca pozyskaniu instancji serwisu.
        /// </summary>
        /// <param name="a_arrConstructorParameters"> Parametry kontstruktora instancji serwisu.</param>
        /// <returns> Instancja serwisu. </returns>
        public object GetInstance(object[] a_arrConstructorParameters)
        {
            // Constructor lookup uses the exact runtime types of the arguments, so a null element
            // throws and subtypes may not match; a missing constructor gives null and fails on
            // Invoke.
            return this.Class.GetConstructor(ObjArr2TypeArr(a_arrConstructorParameters)).Invoke(a_arrConstructorParameters);
        }

        /// <summary>
        /// Metoda odpowiedzialna za wywołanie metody serwisu - poprzez wskazanie jej nazwy i przekazanie parametrów wywołania.
        /// </summary>
        /// <param name="a_strName"> Nazwa metody.</param>
        /// <param name="a_arrParameters"> Parametry operacji.</param>
        /// <returns> Wynik działania metody serwisu. </returns>
        public object InvokeMethod(string a_strName, object[] a_arrParameters)
        {
            // An unknown method name throws KeyNotFoundException; the instance must already be set
            // or GetInstance throws.
            return this.Methods[a_strName].Invoke(GetInstance(), a_arrParameters);
        }

        #region Metody private.
        /// <summary>
        /// Metoda przetwarzająca tablicę obiektów na tablicę typów.
        /// </summary>
        /// <param name="a_arrObj">  Obiekty.</param>
        /// <returns> Typy obiektów.  </returns>
        private static Type[] ObjArr2TypeArr(object[] a_arrObj)
        {
            if (a_arrObj == null || a_arrObj.Length == 0)
            {
                return Type.EmptyTypes;
            }

            Type[] arrTypes = new Type[a_arrObj.Length];
            for (int i = 0; i < arrTypes.Length; i++)
            {
                arrTypes[i] = a_arrObj[i].GetType();
            }

            return arrTypes;

        }

        /// <summary>
        /// Metoda służąca pozyskaniu metod klasy usługi json'owego.
        /// </summary>
        /// <returns> Słownik metod usługi. </returns>
        private Dictionary<string, JsonWsMethodHandler> GetMethods()
        {
            var dict = new Dictionary<string, JsonWsMethodHandler>();
            foreach (var method in this.Class.GetMethods())
            {
                // Only public methods carrying JsonMethodAttribute are exposed.
                if (method.GetCustomAttributes(typeof(JsonMethodAttribute), false).Length <= 0) continue;
                var x = new JsonWsMethodHandler(method);
                // Two methods with the same JSON name, such as overloads, make Add throw.
                dict.Add(x.JsonName, x);
            }
            return dict;
        }
        #endregion

        #region Metody internal.
        /// <summary>
        /// Metoda zwracająca zserializowane na JSON-a dane serwisu.
        /// </summary>
        /// <param name="controlId">Unikalne ID kontrolki serwisu.</param>
        /// <param name="pageAddress">Adres strony.</param>
        /// <param name="attachViewState">True jeżeli javascript serwisu ma przekazywać ViewState.</param>
        /// <returns>Zserializowane na JSON-a dane serwisu.</returns>
        internal JsonServiceData GenerateControlJavascript(string controlId, string pageAddress, bool attachViewState)
        {
            return new JsonServiceData()
            {
                Namespace = JsonNamespace,
                ControlId = controlId,
                Address = pageAddress,
                ViewState = attachViewState,
                ClassName = Class.FullName,
                Name = this.JsonName,
                DefaultExceptionHandler = string.IsNullOrEmpty(AjaxExceptionFactory.Instance.ClientExceptionHandler) ? "null" : AjaxExceptionFactory.Instance.ClientExceptionHandler,
                Methods="[" + string.Join(", ", this.Methods.Keys.Select(x => string.Format("{{ \"Name\": \"{0}\", \"Arguments\": \"{1}\" }}", this.Methods[x].JsonName, this.Methods[x].JavascriptMethodParams()))) + "]"
            };
        }
        #endregion

        /// <summary>
        /// Jsonowe escape'owanie stringa.
        /// </summary>
        /// <param name="s">String do escape'owania.</param>
        /// <returns>Zestringiem po escapowaniu.</returns>
        public static string EncodeJsString(string s)
        {
            var sb = new StringBuilder();

            foreach (var c in s)
            {
                switch (c)
                {
                    case '\"':
                        sb.Append("\\\"");
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\b':
                        sb.Append("\\b");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    case '\'':
                        sb.Append("\\'");
                        break;
                    default:
                        int i = c;
                        if (i >= 32 && i <= 127)
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            sb.AppendFormat("\\u{0:X04}", i);
                        }
                        break;
                }
            }

            return sb.ToString();
        }
    }


    /// <summary>
    /// Informacje na temat serwisu JSON.
    /// </summary>
    class JsonServiceData
    {
        /// <summary>
        /// Namespace javascriptowy skryptu serwisu.
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        ///     <see cref="ControlId" />.
        /// </summary>
        /// <remarks>
        /// Powinno być unikalne w ramach strony.
        /// </remarks>
        public string ControlId { get; set; }

        /// <summary>
        /// Wewnętrzna, jednowyrazowa nazwa javascriptowego skryptu serwisu.
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// Nazwa javascriptowego skryptu serwisu.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Handler per strona obsługujący wyjątki AJAXowe wyrzucane przez serwis po stronie servera.
        /// </summary>
        public string DefaultExceptionHandler { get; set; }

        /// <summary>
        /// Adres url strony obsługującej wywołania servisowe.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// True jeżeli serwis ma przekazywać ViewState w requestach.
        /// </summary>
        public bool ViewState { get; set; }

        /// <summary>
        /// Informacje na temat metod serwisu serwisu.
        /// </summary>
        public string Methods { get; set; }   
    }
}
