/*
 * Describes one temporary file and loads its bytes lazily. The first read of FileData takes them
 * from the attached CacheFile, or from TEMP_FILE by control instance id. It also starts a one-shot
 * five-second timer that then drops the bytes, so the next read loads them again.
 */
using System;
using System.Timers;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Forms.Web.Cache
{
    public class TempFileInfo
    {
        private byte[] m_fileData;
        public Guid FormEntryId { get; set; }
        public Guid ControlInstanceId { get; set; }
        public string FileName { get; set; }
        public bool InUse { get; set; }

        /// <summary>
        /// Reading this loads the bytes, with the same timer side effect as FileData.
        /// </summary>
        public bool HasData => FileData != null;
        
        public byte[] FileData
        {
            get
            {
                if (m_fileData == null)
                {
                    m_fileData = CacheFile != null 
                        ? CacheFile.GetFile(ControlInstanceId) 
                        : ObjectBuilder.GetInstance<TempFile>().GetFileData(ControlInstanceId);
                    
                    CreateTimer().Start();
                }

                return m_fileData;
            }
        }

        public CacheFile CacheFile { get; set; }

        private Timer CreateTimer()
        {
            var timer = new Timer
            {
                AutoReset = false,
                Interval = 5000,
            };
            
            // Runs on a thread-pool thread, since no SynchronizingObject is set; the timer
            // disposes itself after its single firing.
            timer.Elapsed += (a_sender, a_args) =>
            {
                m_fileData = null;
                GC.Collect();
                ((Timer) a_sender).Dispose();
            };

            return timer;
        }
    }
}
