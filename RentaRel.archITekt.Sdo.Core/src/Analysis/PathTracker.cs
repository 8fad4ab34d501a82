/*
 * Records schema renames as a forest of path nodes, each of which remembers its initial name, its
 * current name and every name it has had. ToPathTracker applies CloneRenameSelectOperation renames
 * in sequence. ApplyRename finds a node by its current names, so renames must arrive in the order
 * they happened. FindPathData takes a path spelled with any mix of old and new names and returns
 * both its initial and its current spelling, leaving unknown trailing segments as given.
 */
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public class PathTracker
  {
    private readonly IList<PathNode> _roots = new List<PathNode>();


    public void ApplyRename(string currentPath, string newName)
    {
      if (currentPath == SchemaPath.Root.ToString())
      {
        return;
      }

      GetOrAddNode(currentPath).Rename(newName);
    }

    public PathData FindPathData(string anyPath)
    {
      var knownItem = GetPartialMatchOrNull(anyPath);

      if (knownItem == null)
      {
        // When no root has the first name, the path is returned unchanged and WasRenamed is false.
        return new PathData {InitialValue = anyPath, CurrentValue = anyPath};
      }

      var path      = knownItem.PathFromRoot().ToList();

      return FindPartialRename(path, anyPath);
    }

    private static PathData FindPartialRename(IEnumerable<PathNode> path, string currentPath)
    {
      var currentNames  = new SchemaPath(currentPath).NamesPath;
      // The matched chain is no longer than the name list, so the index stays in range, and
      // matching stops at the first segment the node never had. Example: rename a to b, then
      // rename b, c to d. For names a, c, e, the initial spelling is a, c, e and the current one
      // is b, d, e.
      var knownItems    = path.TakeWhile((item, index) => item.HadName(currentNames[index])).ToList();
      var initialNames  = knownItems.Select(i => i.InitialName).Concat(currentNames.Skip(knownItems.Count));
      var newNames      = knownItems.Select(i => i.CurrentName).Concat(currentNames.Skip(knownItems.Count));

      return new PathData
      {
        InitialValue  = new SchemaPath(initialNames).ToString(),
        CurrentValue  = new SchemaPath(newNames).ToString(),
      };
    }

    private PathNode GetPartialMatchOrNull(string anyPath)
    {
      var names = new SchemaPath(anyPath).NamesPath;

      if (names.Count == 0)
      {
        return null;
      }

      var currentNode = _roots.FirstOrDefault(i => i.HadName(names[0]));

      if (currentNode == null)
      {
        return null;
      }

      foreach (var name in names.Skip(1))
      {
        var newNode = currentNode.GetChildOrNull(name);

        if (newNode == null)
        {
          // Stops at the deepest node that matched, so a partly known path still returns its known
          // prefix.
          return currentNode;
        }

        currentNode = newNode;
      }

      return currentNode;
    }

    private PathNode GetOrAddNode(string currentPath)
    {
      var currentNames  = new SchemaPath(currentPath).NamesPath;
      // Matching on current names means a path that uses an earlier name creates a new root or
      // child instead of reaching the renamed node.
      var currentNode   = _roots.FirstOrDefault(i => i.CurrentName == currentNames[0]);

      if (currentNode == null)
      {
        _roots.Add(currentNode = new PathNode(currentNames[0]));
      }

      foreach (var name in currentNames.Skip(1))
      {
        currentNode = currentNode.AddOrGetChild(name);
      }

      return currentNode;
    }

    private class PathNode
    {
      private readonly List<PathNode>   _children = new List<PathNode>();
      private readonly HashSet<string>  _allNames = new HashSet<string>();

      private PathNode Parent { get; }

      public string InitialName { get; }

      public string CurrentName { get; private set; }

      public PathNode(string initialName)
        : this(initialName, null)
      {

      }

      private PathNode(string initialName, PathNode parent)
      {
        Parent          = parent;
        InitialName     = CurrentName = initialName;
        _allNames.Add(InitialName);
      }

      /// <summary>
      /// YieldParts walks from this node up to its root, and reversing gives root-first order that
      /// lines up with the path segments.
      /// </summary>
      public IEnumerable<PathNode> PathFromRoot()
      {
        return YieldParts().Reverse();
      }

      private IEnumerable<PathNode> YieldParts()
      {
        yield return this;

        var parent = Parent;

        while (parent != null)
        {
          yield return parent;
          parent = parent.Parent;
        }
      }

      public PathNode AddOrGetChild(string name)
      {
        var existing = _children.FirstOrDefault(i => i.CurrentName == name);

        if (existing != null)
        {
          return existing;
        }

        var newNode = new PathNode(name, this);

        _children.Add(newNode);

        return newNode;
      }

      public PathNode GetChildOrNull(string anyName)
      {
        // Matches any past or present name, and if two siblings share one, the first one added
        // wins.
        return _children.FirstOrDefault(i => i.HadName(anyName));
      }

      public void Rename(string newName)
      {
        CurrentName = newName;
        _allNames.Add(newName);
      }

      public bool HadName(string name)
      {
        return _allNames.Contains(name);
      }
    }
  }

  public class PathData
  {
    public string InitialValue { get; set; }
    public string CurrentValue { get; set; }

    /// <summary>
    /// An ordinal string comparison of the two spellings.
    /// </summary>
    public bool WasRenamed => InitialValue != CurrentValue;
  }

  public static class PathTrackerExtensions
  {
    public static PathTracker ToPathTracker(this IEnumerable<SimpleSchemaOperation> operations)
    {
      var knownPaths = new PathTracker();

      foreach (var op in operations.OfType<CloneRenameSelectOperation>())
      {
        knownPaths.ApplyRename(op.SchemaPath.ToString(), op.NewName);
      }

      return knownPaths;
    }
  }
}
