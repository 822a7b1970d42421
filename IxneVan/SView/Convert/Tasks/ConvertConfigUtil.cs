/*
 * Writes settings objects to XML by reflection and reads them back into an existing or a new
 * object. ToString and Save walk every public property through ToElement. Each load reads the
 * text, checks that the root name is the expected class name, then fills the object through
 * FromElement. Failures are not thrown: the outcome is left in the shared static loadStatus, and
 * the caller always gets back the object it passed or the new one.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace SView.Convert.Tasks
{
    /// <summary>
    /// Reads and writes converter settings as XML: the root element is the settings class's name
    /// and each property is an element of its name; a list holds one Item element per entry.
    /// </summary>
    public class ConvertConfigUtil
    {
        /// <summary>
        /// The result of the last load: 0 loaded; -1 unreadable or not XML; -2 the settings file
        /// of another converter.
        /// </summary>
        public static int loadStatus = 0;

        /// <summary>
        /// Reads the file into config, so a setting the file does not hold keeps its value.
        /// </summary>
        public static ConvertConfig Load(ConvertConfig config, string path)
        {
            // A file that cannot be read gives null; XElement.Parse(null) then throws, and
            // LoadInto sets loadStatus to -1.
            return LoadInto(config, ReadFile(path));
        }

        public static ConvertConfig LoadFromString(ConvertConfig config, string text)
        {
            return LoadInto(config, text);
        }

        /// <summary>
        /// Starts from a new object, so settings the file lacks get the class defaults.
        /// </summary>
        public static CadExchangerConvertConfig Load(string path)
        {
            return LoadInto(new CadExchangerConvertConfig(), ReadFile(path));
        }

        public static CadExchangerConvertConfig LoadFromString(string text)
        {
            return LoadInto(new CadExchangerConvertConfig(), text);
        }

        public static RvmConverterConfig LoadRvmConverterConfig(string path)
        {
            return LoadInto(new RvmConverterConfig(), ReadFile(path));
        }

        public static RvmConverterConfig LoadRvmConverterConfigFromString(string text)
        {
            return LoadInto(new RvmConverterConfig(), text);
        }

        public static JcdConvertConfig LoadJcdConvertConfig(string path)
        {
            return LoadInto(new JcdConvertConfig(), ReadFile(path));
        }

        public static JcdConvertConfig LoadJcdConvertConfigFromString(string text)
        {
            return LoadInto(new JcdConvertConfig(), text);
        }

        public static void Save(object config, string path)
        {
            // Unlike the loads, a write failure is not caught here.
            File.WriteAllText(path, ToString(config));
        }

        public static string ToString(object config)
        {
            // The root is the runtime type's name, e.g. CadExchangerConvertConfig, which LoadInto
            // compares with typeof(T).Name.
            return ToElement(config.GetType().Name, config).ToString();
        }

        private static string ReadFile(string path)
        {
            try
            {
                // Any read failure, such as a missing file or no access, becomes null.
                return File.ReadAllText(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static T LoadInto<T>(T config, string text)
        {
            try
            {
                XElement root = XElement.Parse(text);
                // E.g. a ConvertConfig file loaded as CadExchangerConvertConfig gives -2 and
                // leaves the object untouched.
                if (root.Name != typeof(T).Name)
                {
                    loadStatus = -2;
                    return config;
                }
                FromElement(root, typeof(T), config);
                loadStatus = 0;
            }
            catch (Exception)
            {
                // Also reached when a value fails to convert inside FromElement, after earlier
                // properties may already have been set.
                loadStatus = -1;
            }
            return config;
        }

        private static XElement ToElement(string name, object value)
        {
            XElement element = new XElement(name);
            // A list is written as one Item per entry, e.g. listLevel {1} becomes a listLevel
            // element holding an Item of 1.
            if (value is IList)
            {
                foreach (object item in (IList)value)
                {
                    element.Add(ToElement("Item", item));
                }
            }
            else if (value == null || value is string || value.GetType().IsPrimitive)
            {
                // Null writes an empty element; the invariant culture keeps 0.5 as "0.5" in any
                // locale, and bools are written as True or False.
                element.Value = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else
            {
                // Only public properties are written, so ConvertConfig's ID, a field, never
                // reaches the XML.
                foreach (PropertyInfo property in value.GetType().GetProperties())
                {
                    element.Add(ToElement(property.Name, property.GetValue(value, null)));
                }
            }
            return element;
        }

        /// <summary>
        /// Reads the element into target (a new object when target is null) and returns it.
        /// </summary>
        private static object FromElement(XElement element, Type type, object target)
        {
            if (type == typeof(string) || type.IsPrimitive)
            {
                // "True" parses back to a bool; an empty element for a number throws and ends the
                // load with -1.
                return System.Convert.ChangeType(element.Value, type, CultureInfo.InvariantCulture);
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                // Fills the property's existing list, so it relies on that list being non-null;
                // Clear drops defaults such as listToleranceLevel's six levels before the file's
                // items are added.
                IList list = (IList)target;
                list.Clear();
                foreach (XElement item in element.Elements("Item"))
                {
                    // The item type is the first generic argument, e.g. int for List<int>.
                    list.Add(FromElement(item, type.GetGenericArguments()[0], null));
                }
                return list;
            }
            if (target == null)
            {
                // nonPublic true lets this use ToleranceConfig's private parameterless
                // constructor.
                target = Activator.CreateInstance(type, true);
            }
            foreach (PropertyInfo property in type.GetProperties())
            {
                // A property with no element keeps its current value.
                XElement child = element.Element(property.Name);
                if (child != null)
                {
                    // The current value is passed in, so nested objects and lists are filled in
                    // place, and SetValue stores the same object back.
                    property.SetValue(target, FromElement(child, property.PropertyType, property.GetValue(target, null)), null);
                }
            }
            return target;
        }
    }
}
