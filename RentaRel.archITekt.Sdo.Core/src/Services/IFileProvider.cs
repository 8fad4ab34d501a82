/*
 * Reads files in bulk or one at a time by an opaque storage id. It raises events when a file
 * changes, is created or is deleted; deletion passes a string rather than file content.
 */
using System;
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api;

namespace RentaRel.archITekt.Sdo.Core.Services;

public interface IFileProvider
{
  IEnumerable<FileContent> LoadAll();

  IEnumerable<IFileInfo> LoadAllInfo();

  event EventHandler<EventArgs<FileContent>> FileChanged;

  event EventHandler<EventArgs<string>> FileDeleted;

  event EventHandler<EventArgs<FileContent>> FileCreated;

  string LoadContent(object storageId);

  FileContent Load(object storageId);

  IFileInfo LoadInfo(object storageId);
}
