/*
 * Maps entity codes to editor types through class attributes. The first GetEditor call creates the
 * dictionary and has ReadAttributes.Read instantiate the attributes, each constructor adding its
 * code. Unknown codes return DefaultEditor, which is null unless assigned.
 */
using System;
using System.Collections.Generic;
using Kernel.Data;
using System.Windows.Forms;
using Kernel.Description;

namespace Kernel.Edit
{
  [AttributeUsage(System.AttributeTargets.Class)]
  public class EditorForEntity : System.Attribute
  {
    private static Dictionary<string, Type> EditorTypes;

    private static void ReadEditors()
    {
      EditorTypes = new Dictionary<string, Type>();
      ReadAttributes.Read(typeof(EditorForEntity));
    }

    public EditorForEntity(string aCode, Type aEditorType)
    {
      // A duplicate code makes Dictionary.Add throw.
      EditorTypes.Add(aCode, aEditorType);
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
