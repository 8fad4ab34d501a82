/*
 * Tests the SDO engine's start-up and the reading and saving of SDO files through an in-memory
 * version server. Store wires a file provider and a saver to one server and one test user, so
 * changing the user's name changes who acts for all three. Saving raises FileChanged, and undoing
 * the check-out of a new file raises FileDeleted. A file checked out by a different user makes the
 * saver reject the whole batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.VersionServer;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.Services;
using RentaRel.archITekt.Sdo.Core._VSDependent;
using Xunit;

namespace RentaRel.Tests.ArchitektSdoCore
{
  /// <summary>
  /// The engine started in a host and the SDO files kept in the version server.
  /// </summary>
  public class SdoVersionServerTests
  {
    [Fact]
    public void ModuleInitStartsTheEngineOnceOverTheVersionServer()
    {
      // Reading the shared test space makes its set-up run first, so the engine has already been
      // started once before Module.Init is called.
      _ = SdoTestSpace.Shared;

      // A second start does nothing: the runtime holder would refuse a second set-up.
      Module.Init();

      Assert.True(SdoEngine.IsAvailable);
      // The aggregate source reads through the version server, and it lists the Net aggregate from
      // the shared space.
      Assert.Contains(@"\Agregaty\Net", VtsBlockRuntimeDependencies.AggregateDescriptionSource.ReadAll().Select(i => i.FullPath));
    }

    [Fact]
    public void SavedFileIsLoadedAgainAndAnnounced()
    {
      var store = new Store();
      var changed = new List<string>();
      store.Files.FileChanged += (s, e) => changed.Add(e.Value.Content);

      Assert.True(store.Saver.Save(store.NewFile("v1"), out _));
      var loaded = store.Files.LoadAll().Single();
      loaded.Content = "v2";
      Assert.True(store.Saver.Save(loaded, out _));

      // Both the first save of the new file and the later save of its edit are announced, in that
      // order.
      Assert.Equal(new[] { "v1", "v2" }, changed);
      Assert.Equal("v2", store.Files.LoadContent(loaded.StorageId));
    }

    [Fact]
    public void FileCheckedOutByAnotherUserKeepsTheWholeBatchUnsaved()
    {
      var store = new Store();
      store.Saver.Save(store.NewFile("v1"), out _);
      var held = store.Files.LoadAll().Single();
      // The file is now held by the designer, and the same user object turns into another user
      // before saving.
      store.User.Name = "other";

      held.Content = "v2";
      var saved = store.Saver.Save(new[] { store.NewFile("x", "Net"), held }, out var errors);

      Assert.False(saved);
      // The only error points at the held file, and its content in the store stays at v1.
      Assert.Same(held, errors.Single().FileContent);
      // Switched back to the designer before the content is read again.
      store.User.Name = "designer";
      Assert.Equal("v1", store.Files.LoadContent(held.StorageId));
    }

    [Fact]
    public void UndoingTheCheckOutOfANewFileAnnouncesItsDeletionByName()
    {
      var store = new Store();
      var deleted = new List<string>();
      store.Files.FileDeleted += (s, e) => deleted.Add(e.Value);
      store.Saver.Save(store.NewFile("v1"), out _);

      // The storage id is turned into a Guid and then a VersionId to address the version server
      // directly.
      store.Server.UndoCheckOut((VersionId)(Guid)store.Files.LoadAll().Single().StorageId);

      // The deletion is announced by file name with its extension.
      Assert.Equal(new[] { "Discount.sdo" }, deleted);
      Assert.Empty(store.Files.LoadAll());
    }

    /// <summary>
    /// The transformation files of a version server, read and saved by a designer user.
    /// </summary>
    private sealed class Store
    {
      public readonly TestUser User = new TestUser { Name = "designer" };
      public readonly InMemoryVersionServer Server;
      public readonly VersionServerFileProvider Files;
      public readonly VersionServerFileSaver Saver;

      public Store()
      {
        Server = new InMemoryVersionServer(User);
        // The in-memory server fills all three server roles that the provider takes; "sdo" is the
        // extension passed to it.
        Files = new VersionServerFileProvider(Server, Server, Server, User, "sdo");
        Saver = new VersionServerFileSaver(Server, User);
      }

      /// <summary>
      /// New files go into /Agregaty with the sdo extension, named Discount unless a name is given.
      /// </summary>
      public FileContent NewFile(string a_content, string a_name = "Discount") =>
        new FileContent { FilePath = "/Agregaty", FileNameWithoutExt = a_name, Extension = "sdo", Content = a_content };
    }
  }
}
