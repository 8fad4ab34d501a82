/*
 * Stores uploaded files in the TEMP_FILE table so they survive between requests for a form entry.
 * TempFileCache records additions and deletions in memory, and SetSessionForm applies them in one
 * transaction: deletions by control instance first, then inserts for new files and metadata
 * updates for files already stored. GetSessionForm reloads an entry's rows into a dictionary keyed
 * by control instance id without the file bytes; TempFileInfo fetches those later through
 * GetFileData. Every statement runs on the data context registered under TEMP_FILE_DATA_CONTEXT.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.Forms.Web.Cache
{
    public class TempFile
    {
        /// <summary>
        /// Name under which DataContext.Current finds the data context used by every TEMP_FILE
        /// statement.
        /// </summary>
        public const string TEMP_FILE_DATA_CONTEXT = "TEMP_FILE_DATA_CONTEXT";
        
        /// <summary>
        /// Empties the whole table, including rows of every other session and form entry.
        /// </summary>
        private static readonly string Sm_clearAll = "TRUNCATE TABLE TEMP_FILE";
        private static readonly string Sm_clearSession = $"DELETE TEMP_FILE WHERE {TempFileSchema.SessionId}=@{TempFileSchema.SessionId}";
        private static readonly string Sm_clearFormEntry = $"DELETE TEMP_FILE WHERE {TempFileSchema.FormEntryId}=@{TempFileSchema.FormEntryId}";
        private static readonly string Sm_clearControlInstance = $"DELETE TEMP_FILE WHERE {TempFileSchema.ControlInstanceId}=@{TempFileSchema.ControlInstanceId}";
        /// <summary>
        /// If several rows match, the newest by creation date supplies the bytes.
        /// </summary>
        private static readonly string Sm_getFileDataById = $"SELECT TOP 1 {TempFileSchema.FileData} FROM TEMP_FILE WHERE {TempFileSchema.Id}=@{TempFileSchema.Id} ORDER BY {TempFileSchema.CreationDate} DESC";
        /// <summary>
        /// A control instance can own several rows; TOP 1 with descending creation date returns the
        /// latest upload's bytes.
        /// </summary>
        private static readonly string Sm_getFileDataByControlInstanceId = $"SELECT TOP 1 {TempFileSchema.FileData} FROM TEMP_FILE WHERE {TempFileSchema.ControlInstanceId}=@{TempFileSchema.ControlInstanceId} ORDER BY {TempFileSchema.CreationDate} DESC";
        /// <summary>
        /// Reads no file data. Rows come oldest first, so when two rows share a control instance,
        /// the later one overwrites the earlier in the cache dictionary.
        /// </summary>
        private static readonly string Sm_getSessionForm = $"SELECT {TempFileSchema.Id},{TempFileSchema.FileName},{TempFileSchema.ControlInstanceId},{TempFileSchema.FormEntryId} FROM TEMP_FILE WHERE {TempFileSchema.FormEntryId}=@{TempFileSchema.FormEntryId} ORDER BY {TempFileSchema.CreationDate}";
        /// <summary>
        /// Changes metadata only and keeps the stored bytes, so a file already saved is not written
        /// again. Every row of the matching control instance is updated.
        /// </summary>
        private static readonly string Sm_update = $"UPDATE TEMP_FILE SET {TempFileSchema.FormEntryId}=@{TempFileSchema.FormEntryId},{TempFileSchema.FileName}=@{TempFileSchema.FileName},{TempFileSchema.CreationDate}=@{TempFileSchema.CreationDate},{TempFileSchema.SessionId}=@{TempFileSchema.SessionId} WHERE {TempFileSchema.ControlInstanceId}=@{TempFileSchema.ControlInstanceId}";
        private static readonly string Sm_insert = $"INSERT INTO TEMP_FILE({TempFileSchema.FormEntryId},{TempFileSchema.ControlInstanceId},{TempFileSchema.FileName},{TempFileSchema.FileData},{TempFileSchema.CreationDate},{TempFileSchema.SessionId}) VALUES(@{TempFileSchema.FormEntryId},@{TempFileSchema.ControlInstanceId},@{TempFileSchema.FileName},@{TempFileSchema.FileData},@{TempFileSchema.CreationDate},@{TempFileSchema.SessionId})";
        
        public void ClearAll()
        {
            DataContext.Current(TEMP_FILE_DATA_CONTEXT).ExecuteNonQuery(Sm_clearAll);
        }

        /// <summary>
        /// Null or empty session ids return early, so no delete runs without a session to match.
        /// </summary>
        public void ClearSession(string a_aSessionID)
        {
            if (String.IsNullOrEmpty(a_aSessionID))
            {
                return;
            }
            
            DataContext.Current(TEMP_FILE_DATA_CONTEXT).ExecuteNonQuery(Sm_clearSession, new ADOParameter($"@{TempFileSchema.SessionId}",a_aSessionID,DbType.AnsiString));
        }

        public static void ClearSessionForm(Guid a_formEntryId)
        {
            DataContext.Current(TEMP_FILE_DATA_CONTEXT).ExecuteNonQuery(Sm_clearFormEntry, new ADOParameter($"@{TempFileSchema.FormEntryId}",a_formEntryId,DbType.Guid));
        }

        public void GetSessionForm(Guid a_formEntryId, Dictionary<Guid, TempFileInfo> a_cache)
        {
            // The dictionary is emptied first, so afterwards it holds only the rows stored for
            // this entry.
            a_cache.Clear();
            using (var reader = DataContext.Current(TEMP_FILE_DATA_CONTEXT).ExecuteReader(Sm_getSessionForm,new ADOParameter($"@{TempFileSchema.FormEntryId}",a_formEntryId,DbType.Guid)))
            {
                while (reader.Read())
                {
                    var fileInfo = MapToTempFileInfo(reader);
                    a_cache[fileInfo.ControlInstanceId] = fileInfo;
                }
            }
        }

        public byte[] GetFileData(int a_fileId)
        {
            return DataContext.Current(TEMP_FILE_DATA_CONTEXT).ExecuteScalar<byte[]>(Sm_getFileDataById, new ADOParameter($"@{TempFileSchema.Id}", a_fileId, DbType.Int32));
        }

        public byte[] GetFileData(Guid a_controlInstanceId)
        {
            return DataContext.Current(TEMP_FILE_DATA_CONTEXT).ExecuteScalar<byte[]>(Sm_getFileDataByControlInstanceId, new ADOParameter($"@{TempFileSchema.ControlInstanceId}", a_controlInstanceId, DbType.Guid));
        }

        /// <summary>
        /// Uses the shared data context and passes no preloaded bytes, so an insert takes its data
        /// from a_cacheFile.GetFile(null).
        /// </summary>
        public static void SaveFiles(Guid a_instanceId, Guid a_fileId, CacheFile a_cacheFile)
        {
            SaveFiles(DataContext.Current(TEMP_FILE_DATA_CONTEXT), a_instanceId, a_fileId, a_cacheFile);
        }
        
        /// <summary>
        /// a_filesToSave maps control instance ids to newly added files, a_filesToDelete lists
        /// instances to clear, and a_cache holds loaded entries whose bytes can be reused. The
        /// first two collections are edited in place.
        /// </summary>
        public void SetSessionForm(Guid a_formEntryId, Dictionary<Guid, CacheFile> a_filesToSave, List<Guid> a_filesToDelete, Dictionary<Guid, TempFileInfo> a_cache)
        {
            // we're deleting uploaded and removed files (ADD, REMOVE)
            a_filesToSave.Keys.Intersect(a_filesToDelete).ToList().ForEach(a_key =>
            {
                // The intersection was copied by ToList before this loop, because removing keys
                // while still enumerating a_filesToSave.Keys would throw.
                a_filesToSave.Remove(a_key);
                a_filesToDelete.Remove(a_key);
            });
            
            // When nothing is left after the cancellation above, no transaction is opened.
            if (!a_filesToSave.Any() && !a_filesToDelete.Any())
            {
                return;
            }

            var dataContext = DataContext.Current(TEMP_FILE_DATA_CONTEXT);
            
            // Commit is reached only after every delete and save below has run without throwing.
            using(var transaction = dataContext.BeginTransaction())
            {
                
                // Removes every stored row of each listed control instance.
                foreach (var instanceId in a_filesToDelete)
                {
                    dataContext.ExecuteNonQuery(Sm_clearControlInstance, new ADOParameter($"@{TempFileSchema.ControlInstanceId}",instanceId, DbType.Guid));
                }

                foreach (var kvp in a_filesToSave)
                {
                    // If the cache holds this instance with data, those bytes are reused;
                    // otherwise the CacheFile supplies them. Checking HasData may itself load the
                    // bytes through TempFileInfo.FileData.
                    SaveFiles(dataContext, a_formEntryId, kvp.Key, kvp.Value, a_cache.ContainsKey(kvp.Key) && a_cache[kvp.Key].HasData ? a_cache[kvp.Key].FileData : kvp.Value.GetFile(null));
                }
                
                
                transaction.Commit();
            }
        }

        /// <summary>
        /// a_instanceId is stored as the form entry id and a_fileId as the control instance id.
        /// Files flagged IsAlreadySaved only have their name, date, session and entry refreshed.
        /// Other files are inserted with a_fileData, or with the CacheFile's bytes when a_fileData
        /// is null.
        /// </summary>
        public static void SaveFiles(IDataContext a_dataContext, Guid a_instanceId, Guid a_fileId, CacheFile a_cacheFile, byte[] a_fileData = null)
        {
            // Keeps only the name part of the posted path, so "C:\docs\report.pdf" is stored as
            // "report.pdf".
            var fileName = Path.GetFileName(a_cacheFile.FileName);

            var parameters = new List<ADOParameter>
            {
                new ADOParameter($"@{TempFileSchema.FormEntryId}",a_instanceId,DbType.Guid),
                new ADOParameter($"@{TempFileSchema.ControlInstanceId}",a_fileId,DbType.Guid),
                new ADOParameter($"@{TempFileSchema.FileName}",fileName,DbType.AnsiString),
                new ADOParameter($"@{TempFileSchema.CreationDate}",DateTime.UtcNow,DbType.DateTime),
                new ADOParameter($"@{TempFileSchema.SessionId}",HttpContext.Current.Session.SessionID,DbType.AnsiString),
            };

            // The update statement has no file data parameter, which is why FileData is added only
            // on the insert path.
            if (a_cacheFile.IsAlreadySaved)
            {
                a_dataContext.ExecuteNonQuery(Sm_update, parameters);
            }
            else
            {
                parameters.Add(new ADOParameter($"@{TempFileSchema.FileData}", a_fileData ?? a_cacheFile.GetFile(null), DbType.Binary));
                a_dataContext.ExecuteNonQuery(Sm_insert, parameters);
            }
        }

        /// <summary>
        /// Builds the in-memory entry for a fresh upload. FormEntryId keeps its default Guid, and
        /// InUse stays false until the entry is read through TempFileCache.
        /// </summary>
        internal static TempFileInfo GetFromPostedFile(Guid a_controlInstanceId, CacheFile a_cachedFile)
        {
            return new TempFileInfo
            {
                ControlInstanceId = a_controlInstanceId,
                FileName = Path.GetFileName(a_cachedFile.FileName),
                CacheFile = a_cachedFile
            };
        }
        
        /// <summary>
        /// The casts require non-null control instance id, name and form entry id columns. Loaded
        /// rows are marked in use, so TempFileCache.Clear keeps them.
        /// </summary>
        private static TempFileInfo MapToTempFileInfo(IDataRecord a_dataRecord)
        {
            return new TempFileInfo
            {
                ControlInstanceId = (Guid) a_dataRecord[TempFileSchema.ControlInstanceId],
                FileName = (string) a_dataRecord[TempFileSchema.FileName],
                FormEntryId = (Guid) a_dataRecord[TempFileSchema.FormEntryId],
                InUse = true,
            };
        }
    }
}
