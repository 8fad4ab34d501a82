/*
 * Data item that is written to and read back from text streams, and reports the snapshot Guids it
 * requires.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data
{
  public interface IProcessDataItem
  {
    IEnumerable<Guid> RequiredSnapshots();

    IProcessDataItem Read(StreamReader a_reader);

    void Write(StreamWriter a_writer);
  }
}
