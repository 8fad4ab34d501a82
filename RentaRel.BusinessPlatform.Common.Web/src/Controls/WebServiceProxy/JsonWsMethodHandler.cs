/*
 * Wraps one reflected method so it can be called through JSON requests. It exposes the method's C#
 * and JSON names, its return type and its parameters by name, each resolved on first use and then
 * cached. Invoke converts loosely typed arguments to the declared parameter types by serializing
 * each one to JSON and deserializing it as the target type. JavascriptMethodParams builds the
 * comma-separated parameter list used in generated client code.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy
{
	/// <summary>
	/// Uchwyt do metody webserwisu
	/// </summary>
	public class JsonWsMethodHandler
	{
		private MethodInfo m_oMethodInfo;
		/// <summary>
		/// Null means the name has not been resolved yet; once set it is never recomputed.
		/// </summary>
		private string m_strJsonName = null;
		private Dictionary<string, ParameterInfo> m_dictParams = null;

		#region Metody i właściwości publiczne

		/// <summary>
		/// Typ zwracany metodu
		/// </summary>
		public Type ReturnedType
		{
			get
			{
				return m_oMethodInfo.ReturnType;
			}
		}

		/// <summary>
		/// Nazwa metody w kontekście C#
		/// </summary>
		public string Name
		{
			get
			{
				return m_oMethodInfo.Name;
			}
		}

		/// <summary>
		/// Nazwa metody w kontekście JSON
		/// </summary>
		public string JsonName
		{
			get
			{
				if (m_strJsonName == null)
				{
					// Inherited attributes count as well. Only the first JsonMethodAttribute is
					// used, and a null Name falls back to the C# method name.
					JsonMethodAttribute[] arrMethodAttrs = (JsonMethodAttribute[])m_oMethodInfo.GetCustomAttributes(typeof(JsonMethodAttribute), true);
					if (arrMethodAttrs.Length > 0)
					{
						JsonMethodAttribute oMethodAttribute = arrMethodAttrs[0];
						if (oMethodAttribute.Name != null)
						{
							m_strJsonName = oMethodAttribute.Name;
						}
						else
						{
							m_strJsonName = this.Name;
						}
					}
					else
					{
						m_strJsonName = this.Name;
					}
				}
				return m_strJsonName;
			}
		}

		/// <summary>
		/// Parametry metody
		/// </summary>
		public Dictionary<string, ParameterInfo> ParamInfo
		{
			get
			{
				if (m_dictParams == null)
				{
					// Built on first access and reused afterwards.
					m_dictParams = this.GetParameters();
				}
				return m_dictParams;
			}
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_oMethod">MethodInfo metody</param>
		public JsonWsMethodHandler(MethodInfo a_oMethod)
		{
			if (a_oMethod == null)
			{
				throw new ArgumentNullException("a_oMethod", Resources.Lang.CommonWeb.NiePodanoFunkcjiDoParsowania);
			}
			this.m_oMethodInfo = a_oMethod;
		}

		/// <summary>
		/// Zwraca typ parametru na podstawie nazwy parametru
		/// </summary>
		/// <param name="a_strParameterName">Nazwa parametru</param>
		/// <returns>Typ parametru</returns>
		public Type GetParameterType(string a_strParameterName)
		{
			// An unknown name throws ArgumentException with a localized message naming the method
			// and the parameter.
			if (!this.ParamInfo.ContainsKey(a_strParameterName))
			{
				throw new ArgumentException(String.Format(Resources.Lang.CommonWeb.Metoda0NiePosiadaParametru1, this.Name, a_strParameterName));
			}
			return ParamInfo[a_strParameterName].ParameterType;
		}

		public object Invoke(object a_oServant, object[] a_arrParameters)
		{
			// Arguments match parameters by position, so a_arrParameters must hold at least one
			// value per declared parameter, in declared order.
			int i = 0;
			object[] arrOutput = new object[a_arrParameters.Length];
			foreach (ParameterInfo oItem in m_oMethodInfo.GetParameters())
			{
				arrOutput[i] = ConvertParam(a_arrParameters[i], oItem.ParameterType);
				i++;
			}
			// MethodInfo.Invoke wraps any exception thrown by the target method in a
			// TargetInvocationException.
			return this.m_oMethodInfo.Invoke(a_oServant, arrOutput);
		}


		public string JavascriptMethodParams()
		{
			return JavascriptMethodParams(false);
		}


		/// <summary>
		/// For parameters (id, name) this returns "id, name", or "id, name, options" when options
		/// are requested. With no parameters it returns "options" or an empty string.
		/// </summary>
		public string JavascriptMethodParams(bool a_bWithOptions)
		{
			StringBuilder oStringBuilder = new StringBuilder();
			foreach (string itemName in ParamInfo.Keys)
			{
				oStringBuilder.Append(itemName).Append(", ");
			}
			if (a_bWithOptions == false && ParamInfo.Count > 0)
			{
				oStringBuilder.Remove(oStringBuilder.Length - 2, 2);
			}
			else if (a_bWithOptions)
			{
				oStringBuilder.Append("options");
			}
			return oStringBuilder.ToString();
		}

		#endregion Metody i właściwości publiczne

		#region Metody prywatne

		private Dictionary<string, ParameterInfo> GetParameters()
		{
			ParameterInfo[] arrParams = m_oMethodInfo.GetParameters();
			Dictionary<string, ParameterInfo> dictOutput = new Dictionary<string, ParameterInfo>();
			foreach (ParameterInfo oItem in arrParams)
			{
				// Keys are the declared parameter names, kept in declaration order.
				dictOutput.Add(oItem.Name, oItem);
			}
			return dictOutput;
		}

		private static object ConvertParam(object a_arrJsonOutput, Type a_tParamType)
		{
			// A JSON round trip turns whatever shape the argument has, such as a generic object,
			// into an instance of the declared parameter type.
			string strJsonOutput = JsonHelper.ToJson(a_arrJsonOutput);
			object oParamInstance = JsonHelper.FromJson(strJsonOutput, a_tParamType);
			return oParamInstance;
		}

		#endregion Metody prywatne
	}
}
