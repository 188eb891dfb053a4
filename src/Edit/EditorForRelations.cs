/*
 * Works as the lazily filled entity registry does, except that one attribute registers its editor
 * under several relationship codes. Unknown codes fall back to DefaultEditor, which is null unless
 * assigned.
 */
using System;
using System.Collections.Generic;
using Kernel.Data;
using System.Windows.Forms;
using Kernel.Description;

namespace Kernel.Edit
{
  [AttributeUsage(System.AttributeTargets.Class)]
  public class EditorForRelations : System.Attribute
  {
    private static Dictionary<string, Type> EditorTypes;

    private static void ReadEditors()
    {
      EditorTypes = new Dictionary<string, Type>();
      ReadAttributes.Read(typeof(EditorForRelations));
    }

    public EditorForRelations(string[] aCodes, Type aEditorType)
    {
      // Each code in aCodes is added; a code already registered, by this attribute or by another,
      // makes Add throw.
      foreach (string lCode in aCodes)
        EditorTypes.Add(lCode, aEditorType);
    }

    public static System.Type DefaultEditor;

    public static Type GetEditor(string aCode)
    {
      if (EditorTypes == null)
        ReadEditors();
      Type result;
      if (EditorTypes.TryGetValue(aCode, out result))
        return result;
      else
        return DefaultEditor;
    }
  }
}
