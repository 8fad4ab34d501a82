/*
 * Writes one row per authentication event through the stored procedure
 * dbo.rodo_CreateUserAuthenticationLog. Each public On... method fixes an event type and result,
 * then calls a private overload that stamps DateTime.UtcNow. That overload builds the SQL
 * parameters and executes the command. The connection string is read once, when the type
 * initializes, from the CONNECT_STRING entry; if it is missing or empty, calls still validate the
 * user name but write nothing. Database failures are caught and passed to Logger.LogError, so
 * callers never see them.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using RentaRel.Framework.Environment.Configuration;
using RentaRel.Framework.Log;

namespace RentaRel.Framework.Mvc.Common.Log
{
	public static class UserAuthenticationLog
	{
		const string rodo_CreateUserAuthenticationLog = "dbo.rodo_CreateUserAuthenticationLog";

		/// <summary>
		/// These strings become SqlParameter names, so they must match the stored procedure's
		/// parameter names exactly.
		/// </summary>
		const string userName = "userName";
		const string eventDate = "eventDate";
		const string eventType = "eventType";
		const string result = "result";
		const string errorMessage = "errorMessage";
		const string userIP = "userIP";
		const string sessionID = "sessionID";
		const string provider = "provider";
		const string userRoles = "userRoles";
		const string node = "node";
		const string CONNECT_STRING = "CONNECT_STRING";

		/// <summary>
		/// The null-conditional yields null for a missing entry instead of throwing during type
		/// initialization; the empty check later turns that into a silent no-op.
		/// </summary>
		private static readonly string Sm_connectionString = ConfigurationManager.ConnectionStrings["CONNECT_STRING"]?.ConnectionString;

		public static void OnSuccessfullLogin(string a_userName, string a_userIP, string a_sessionID, string a_provider, NameValueCollection a_userRoles)
		{
			// Logowanie...
			CreateUserAuthenticationLog(a_userName, EventType.Login, Result.Success, null, a_userIP, a_sessionID, a_provider, a_userRoles);
		}

		public static void OnRestoredLogin(string a_userName, string a_userIP, string a_sessionID, string a_provider, NameValueCollection a_userRoles)
		{
			// Ponowne nawiązanie połączenia z utraconej sesji...
			CreateUserAuthenticationLog(a_userName, EventType.RestoredLogin, Result.Success, null, a_userIP, a_sessionID, a_provider, a_userRoles);
		}

		public static void OnSuccessfullChangePassword(string a_userName, string a_userIP, string a_sessionID, string a_provider, NameValueCollection a_userRoles)
		{
			// Zmiana hasła przez użytkownika...
			CreateUserAuthenticationLog(a_userName, EventType.ChangePassword, Result.Success, null, a_userIP, a_sessionID, a_provider, a_userRoles);
		}

		public static void OnUnsuccessChangePassword(string a_userName, string a_errorMessage, string a_userIP, string a_sessionID, string a_provider, NameValueCollection a_userRoles)
		{
			// Zmiana hasła przez użytkownika...
			CreateUserAuthenticationLog(a_userName, EventType.ChangePassword, Result.Failed, a_errorMessage, a_userIP, a_sessionID, a_provider, a_userRoles);
		}

		public static void OnUnsuccessfullLogin(string a_userName, string a_errorMessage, string a_userIP, string a_sessionID)
		{
			// Only the failed-login path requires an error message. A blank one throws before
			// anything is written, even when no connection string is configured.
			if (string.IsNullOrWhiteSpace(a_errorMessage))
			{
				throw new ArgumentNullException("a_errorMessage");
			}

			// Nieudane logowanie...
			CreateUserAuthenticationLog(a_userName, EventType.Login, Result.Failed, a_errorMessage, a_userIP, a_sessionID, null, null);
		}

		public static void OnLogout(string a_userName, string a_userIP, string a_sessionID)
		{
			// Wylogowanie (celowe)...
			CreateUserAuthenticationLog(a_userName, EventType.Logout, Result.Success, null, a_userIP, a_sessionID, null, null);
		}

		public static void OnAutomaticLogout(string a_userName, string a_sessionID)
		{
			// Wylogowanie (automatyczne spowodowane utratą połączenia)...
			CreateUserAuthenticationLog(a_userName, EventType.AutomaticLogout, Result.Success, null, null, a_sessionID, null, null);
		}

		/// <summary>
		/// Members are cast to byte and written as-is. Renumbering one changes how rows are
		/// interpreted; the same holds for Result below.
		/// </summary>
		enum EventType : byte
		{
			Login = 0,
			Logout = 1,
			AutomaticLogout = 2,
			RestoredLogin = 3,
			ChangePassword = 4
		}

		enum Result : byte
		{
			Failed = 0,
			Success = 1
		}

		private static void CreateUserAuthenticationLog(string a_userName, EventType a_eventType, UserAuthenticationLog.Result a_result, string a_errorMessage,
			string a_userIP, string a_sessionID, string a_provider, NameValueCollection a_userRoles)
		{
			CreateUserAuthenticationLog(a_userName, DateTime.UtcNow, a_eventType, a_result, a_errorMessage, a_userIP, a_sessionID, a_provider, a_userRoles);
		}

		private static void CreateUserAuthenticationLog(string a_userName, DateTime a_eventDate, EventType a_eventType, UserAuthenticationLog.Result a_result, string a_errorMessage,
			string a_userIP, string a_sessionID, string a_provider, NameValueCollection a_userRoles)
		{
			// This check comes before the connection-string check, so a null, empty or whitespace
			// user name throws even with logging disabled.
			if (string.IsNullOrWhiteSpace(a_userName))
			{
				throw new ArgumentNullException("a_userName");
			}

			if (string.IsNullOrEmpty(Sm_connectionString))
			{
				// Brak zdefiniowanego połączenia...
				return;
			}

			// Utworzenie logu...
			using (SqlConnection dbConnection = new SqlConnection(Sm_connectionString))
			using (SqlCommand dbCommand = new SqlCommand { Connection = dbConnection, CommandType = CommandType.StoredProcedure, CommandText = rodo_CreateUserAuthenticationLog })
			{
				dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.String, Direction = ParameterDirection.Input, ParameterName = userName, IsNullable = false, Value = a_userName, Size = 50 });
				dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.DateTime, Direction = ParameterDirection.Input, ParameterName = eventDate, IsNullable = false, Value = a_eventDate });
				dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.Byte, Direction = ParameterDirection.Input, ParameterName = eventType, IsNullable = false, Value = (byte)a_eventType });
				dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.Byte, Direction = ParameterDirection.Input, ParameterName = result, IsNullable = false, Value = (byte)a_result });

				// Optional values that are null or empty are left out of the parameter list
				// entirely rather than sent as DBNull.
				if (!string.IsNullOrEmpty(a_errorMessage))
				{
					dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.String, Direction = ParameterDirection.Input, ParameterName = errorMessage, IsNullable = true, Value = a_errorMessage, Size = 255 });
				}

				if (!string.IsNullOrEmpty(a_userIP))
				{
					dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.String, Direction = ParameterDirection.Input, ParameterName = userIP, IsNullable = true, Value = a_userIP, Size = 30 });
				}

				if (!string.IsNullOrEmpty(a_sessionID))
				{
					// The raw session ID is never sent. SHA-256 gives 32 bytes, which Base64
					// renders as a 44-character string.
					dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.String, Direction = ParameterDirection.Input, ParameterName = sessionID, IsNullable = true, Value = HashStringBySHA256(a_sessionID), Size = 255 });
				}

				if (!string.IsNullOrEmpty(a_provider))
				{
					dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.String, Direction = ParameterDirection.Input, ParameterName = provider, IsNullable = true, Value = a_provider, Size = 255 });
				}

				if (a_userRoles != null && a_userRoles.Count > 0)
				{
					StringBuilder builder = new StringBuilder();

					for (int i = 0; i < a_userRoles.AllKeys.Length; i++)
					{
						// Each role becomes a line "value [key]". For example, key "Admin" with
						// value "1" gives "1 [Admin]" plus a newline. The integer indexer of
						// NameValueCollection joins multiple values for one key with commas.
						builder.Append(a_userRoles[i]).AppendLine($" [{a_userRoles.AllKeys[i]}]");

						// The length is checked after each append, so the loop stops once the text
						// reaches 8000 characters. The final text can exceed 8000 by up to the
						// length of the last line added.
						if (builder.Length >= 8000)
						{
							break;
						}
					}

					dbCommand.Parameters.Add(new SqlParameter { DbType = DbType.String, Direction = ParameterDirection.Input, ParameterName = userRoles, IsNullable = true, Value = builder.ToString(), Size = 8000 });
				}
				
				// The node name is included only when EnvNode.Default supplies a non-empty one.
				var nodeName = EnvNode.Default.NodeName;
				if (!string.IsNullOrEmpty(nodeName))
				{
					dbCommand.Parameters.Add(new SqlParameter
					{
						DbType = DbType.String,
						Direction = ParameterDirection.Input,
						ParameterName = node,
						IsNullable = true,
						Value = nodeName,
						Size = 255
					});
				}

				try
				{
					if (dbConnection.State != ConnectionState.Open)
					{
						dbConnection.Open();
					}

					dbCommand.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					Logger.LogError("An error occurred while writing the user authentication information.", ex);
				}
				finally
				{
					if (dbConnection.State != ConnectionState.Closed)
					{
						dbConnection.Close();
					}
				}
			}
		}

		private static string HashStringBySHA256(string s)
		{
			// The session ID is hashed as UTF-8 bytes, so the same ID always yields the same
			// Base64 string.
			using (SHA256 sha256 = SHA256.Create())
			{
				return Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(s)));
			}
		}
	}
}
