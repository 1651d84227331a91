/*
 * Property addresses compared part by part, and a bag of values keyed by them that enumerates its
 * entries in the order their paths were first set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.CoreKit
{
  /// <summary>
  /// The address of a property: a kind followed by names, e.g. ("attribute", "idref"),
  /// ("child", "navLabel", "text") or ("path", "content", "src").
  /// </summary>
  public class PropertyPath
  {
    public PropertyPath(params string[] parts)
    {
      // A null array becomes empty, so Parts is never null.
      Parts = parts ?? new string[0];
    }

    public string[] Parts { get; private set; }

    public override bool Equals(object obj)
    {
      PropertyPath other = obj as PropertyPath;
      return other != null && Parts.SequenceEqual(other.Parts);
    }

    public override int GetHashCode()
    {
      // Equal paths join to the same string and so hash alike; ("a", "b") and ("a/b") share a hash
      // but stay unequal.
      return string.Join("/", Parts).GetHashCode();
    }

    public override string ToString()
    {
      return string.Join("/", Parts);
    }
  }

  public class PropertyBag : IEnumerable<KeyValuePair<PropertyPath, object>>
  {
    readonly Dictionary<PropertyPath, object> mValues = new Dictionary<PropertyPath, object>();
    readonly List<PropertyPath> mOrder = new List<PropertyPath>();

    public object this[PropertyPath path]
    {
      get
      {
        object value;
        // An absent path reads as null, the same as a path set to null.
        return mValues.TryGetValue(path, out value) ? value : null;
      }
      set
      {
        // Setting a path again replaces its value but keeps its first place, e.g. setting A, B,
        // then A gives the order A, B.
        if (!mValues.ContainsKey(path))
          mOrder.Add(path);
        mValues[path] = value;
      }
    }

    public IEnumerable<PropertyPath> Paths
    {
      get { return mOrder; }
    }

    public IEnumerator<KeyValuePair<PropertyPath, object>> GetEnumerator()
    {
      return mOrder.Select(p => new KeyValuePair<PropertyPath, object>(p, mValues[p])).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
