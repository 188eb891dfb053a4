/*
 * Supplies the pieces for editing dictionaries in a property grid. DefaultProvider<T> gives a
 * starting value for a new entry. EditableKeyValuePair wraps one key and one value so the grid
 * sees exactly two editable properties, Key and Value, whose converter, editor and
 * attribute-provider types come from a shared GenericDictionaryEditorAttribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Kernel.Design
{
    public abstract class AttributeProvider
    {
        public abstract AttributeCollection GetAttributes(Type type);
    }

    public class DefaultProvider<T>
    {
        /// <summary>
        /// Primitives and enums get default(T), which is 0, false or the enum's zero value. Strings
        /// get an empty string rather than null. Every other type is built by
        /// Activator.CreateInstance&lt;T&gt;, which needs a public parameterless constructor for
        /// reference types.
        /// </summary>
        public virtual T GetDefault(DefaultUsage usage)
        {
            Type type = typeof(T);
            if (type.IsPrimitive || type.IsEnum)
            {
                return default(T);
            }

            if (type == typeof(string))
            {
                return (T)((object)string.Empty);
            }

            return Activator.CreateInstance<T>();
        }
    }

    class EditableKeyValuePair<TKey, TValue> : CustomTypeDescriptor
    {
        public TKey Key { get; set; }
        public TValue Value { get; set; }

        private GenericDictionaryEditorAttribute m_EditorAttribute;
        /// <summary>
        /// editorAttribute is required because GetProperties reads its converter, editor and
        /// provider types on every call.
        /// </summary>
        public EditableKeyValuePair(TKey key, TValue value, GenericDictionaryEditorAttribute editorAttribute)
        {
            Key = key;
            Value = value;

            if (editorAttribute == null)
            {
                throw new ArgumentNullException("editorAttribute");
            }

            m_EditorAttribute = editorAttribute;
        }

        public GenericDictionaryEditorAttribute EditorAttribute
        {
            get
            {
                return m_EditorAttribute;
            }

            set
            {
                m_EditorAttribute = value;
            }
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Descriptors are rebuilt from the current EditorAttribute on each call, so a value set
        /// through the setter takes effect at the next grid refresh. The attribute-filter overload
        /// returns this same pair.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();

            KeyValueDescriptor keyDescriptor = new KeyValueDescriptor(
                TypeDescriptor.CreateProperty(GetType(), "Key", typeof(TKey)),
                EditorAttribute.KeyConverterType,
                EditorAttribute.KeyEditorType,
                EditorAttribute.KeyAttributeProviderType);

            descriptors.Add(keyDescriptor);

            KeyValueDescriptor valueDescriptor = new KeyValueDescriptor(
                TypeDescriptor.CreateProperty(GetType(), "Value", typeof(TValue)),
                EditorAttribute.ValueConverterType,
                EditorAttribute.ValueEditorType,
                EditorAttribute.ValueAttributeProviderType);

            descriptors.Add(valueDescriptor);

            return new PropertyDescriptorCollection(descriptors.ToArray());
        }

        /// <summary>
        /// Returning the pair itself makes the Key and Value descriptors read and write this
        /// instance.
        /// </summary>
        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }


    }
}
