/*
 * Tracks uploaded files for one form, buffering changes in memory and writing them through
 * TempFile. Load fills the cache from TEMP_FILE for a form entry. AddFile and DeleteFile record
 * pending changes, and GetFile and GetFiles mark entries as in use. Clear queues every entry not
 * marked in use for deletion, then hands all pending work to TempFile.SetSessionForm. Load and
 * Clear do nothing while the supplied callback reports no file uploader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Forms.Web.Cache
{
    public class TempFileCache
    {
        /// <summary>
        /// Evaluated on every Load and Clear, so its answer may differ from call to call.
        /// </summary>
        private readonly Func<bool> m_hasFileUploader;
        private readonly Dictionary<Guid, CacheFile> m_filesToSave = new Dictionary<Guid, CacheFile>();
        private readonly List<Guid> m_filesToDelete = new List<Guid>();
        private readonly Dictionary<Guid, TempFileInfo> m_cachedFiles = new Dictionary<Guid,TempFileInfo>();

        public TempFileCache(Func<bool> a_hasFileUploader)
        {
            m_hasFileUploader = a_hasFileUploader;
        }

        public void ClearAllMembers()
        {
            m_filesToSave.Clear();
            m_filesToDelete.Clear();
            m_cachedFiles.Clear();
        }
        
        public TempFileInfo AddFile(Guid a_controlInstanceId, HttpPostedFile a_httpPostedFile)
        {
            return AddFile(a_controlInstanceId, new CacheFile(a_controlInstanceId, a_httpPostedFile));
        }
        
        public TempFileInfo AddFile(Guid a_controlInstanceId, CacheFile a_cachedFile)
        {
            var tempFileInfo = TempFile.GetFromPostedFile(a_controlInstanceId, a_cachedFile);
            
            // Adding again for the same control instance replaces the earlier pending file and
            // cache entry instead of keeping both.
            m_filesToSave[a_controlInstanceId] = a_cachedFile;
            m_cachedFiles[tempFileInfo.ControlInstanceId] = tempFileInfo;
            
            return tempFileInfo;
        }

        public void DeleteFile(Guid a_controlInstanceId)
        {
            // If the id was also added in this round, SetSessionForm removes it from both lists,
            // so add-then-delete writes nothing.
            m_filesToDelete.Add(a_controlInstanceId);
            m_cachedFiles.Remove(a_controlInstanceId);
        }
        
        public TempFileInfo GetFile(Guid a_controlInstanceId)
        {
            if (m_cachedFiles.ContainsKey(a_controlInstanceId))
            {
                var fileInfo = m_cachedFiles[a_controlInstanceId];
                // Reading marks the entry as in use, so Clear does not queue it for deletion.
                fileInfo.InUse = true;
                return fileInfo;
            }

            return null;
        }

        public TempFileInfo[] GetFiles()
        {
            // Every entry is marked in use, so the next Clear queues none of them.
            m_cachedFiles.Values.ToList().ForEach(a_file => a_file.InUse = true);
            return m_cachedFiles.Values.ToArray();
        }

        public void Load(Guid a_formEntryId)
        {
            if (!m_hasFileUploader())
            {
                return;
            }
            
            ObjectBuilder.GetInstance<TempFile>().GetSessionForm(a_formEntryId, m_cachedFiles);
        }
        
        public void Clear(Guid a_formEntryId)
        {
            if (!m_hasFileUploader())
            {
                return;
            }
            
            // Entries not read since they were added count as unused. For example, a fresh upload
            // never fetched through GetFile is queued here while still pending save, so
            // SetSessionForm cancels both and the file is never stored.
            m_cachedFiles.Values.Where(a_item => !a_item.InUse).ToList().ForEach(a_file => m_filesToDelete.Add(a_file.ControlInstanceId));
            
            // The pending collections go in by reference, and SetSessionForm removes ids that were
            // both added and deleted.
            ObjectBuilder.GetInstance<TempFile>().SetSessionForm(a_formEntryId, m_filesToSave, m_filesToDelete, m_cachedFiles);
        }
    }
}
