/*
 * Writes an exception and the objects it holds into XML by reflection. Dump starts DumpProperties
 * at depth 0 with a limit of 3. Each call sets a Type attribute on its element and appends one
 * Property child per public property it can read. Simple values become a Value attribute and
 * dictionaries become IDictionaryEntry children. Other objects are walked recursively inside their
 * Property element, while collections, reflection objects and anything at the depth limit keep an
 * empty element.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

using System.Xml;

namespace Cyberen.CrashReporting
{
    public static class ExceptionDumper
    {
        public static void Dump(this Exception exception, XmlDocument doc, XmlElement element)
        {
            // With a limit of 3, the exception is depth 0 and nested objects such as
            // InnerException recurse through depths 1, 2 and 3; objects at depth 3 list their
            // properties but go no deeper.
            DumpProperties(exception, doc, element, 0, 3);
        }

        /// <summary>
        /// With max_depth left at 0, nothing is recursed into, so only one level is written.
        /// </summary>
        static void DumpProperties(object obj, XmlDocument doc, XmlElement element, int depth = 0, int max_depth = 0)
        {
            // A module or assembly passed in directly leaves the element untouched.
            if(obj.GetType().FullName.Equals("System.Reflection.RuntimeModule"))
                return;
            if(obj.GetType().FullName.Equals("System.Reflection.RuntimeAssembly"))
                return;
            
            element.SetAttribute("Type", obj.GetType().Name);
            foreach(var property in obj.GetType().GetProperties()) {
                try {
                    object value;
                    try {
                        // A getter that throws, or an indexed property that needs arguments, is
                        // skipped without adding any element.
                        value = property.GetValue(obj);
                    } catch {
                        continue;
                    }

                    XmlElement propertyElement = doc.CreateElement("Property");
                    propertyElement.SetAttribute("Name", property.Name);
                    propertyElement.SetAttribute("Type", property.PropertyType.Name);

                    // Because the element is appended before the value is checked, null and
                    // unexpanded values still show their name and declared type.
                    element.AppendChild(propertyElement);

                    if(value == null) {
                        propertyElement.SetAttribute("IsNull", "True");
                        continue;
                    }

                    // Numbers and strings by exact type, other primitives (bool, char), enums,
                    // DateTime and Guid write their value too.
                    if(value.GetType() == typeof(byte) ||
                    value.GetType() == typeof(sbyte) ||
                    value.GetType() == typeof(short) ||
                    value.GetType() == typeof(ushort) ||
                    value.GetType() == typeof(int) ||
                    value.GetType() == typeof(uint) ||
                    value.GetType() == typeof(long) ||
                    value.GetType() == typeof(ulong) ||
                    value.GetType() == typeof(float) ||
                    value.GetType() == typeof(double) ||
                    value.GetType() == typeof(decimal) ||
                    value.GetType() == typeof(string) ||
                    value.GetType().IsPrimitive || value.GetType().IsEnum ||
                    value is DateTime || value is Guid) {
                        propertyElement.SetAttribute("Value", value.ToString());
                    } else if(value.GetType().GetInterfaces().Contains(typeof(IDictionary))) {
                        var iDictionary = value as IDictionary;
                        // Entries such as those in Exception.Data are written flat as text and
                        // never recursed into; a null key or value becomes an empty string.
                        foreach(var key in iDictionary.Keys) {
                            var entry = doc.CreateElement("IDictionaryEntry");
                            propertyElement.AppendChild(entry);
                            entry.SetAttribute("Key", (key ?? "").ToString());
                            entry.SetAttribute("Value", (iDictionary[key] ?? "").ToString());
                        }
                    } else if(value.GetType().GetInterfaces().Contains(typeof(IEnumerable)) ||
                    value.GetType().GetInterfaces().Contains(typeof(IEnumerator)) ||
                    value.GetType().IsArray ||
                    value.GetType().FullName.Equals("System.RuntimeType") ||
                    value.GetType().FullName.Equals("System.Reflection.RuntimeModule") ||
                    value.GetType().FullName.Equals("System.Reflection.RuntimeAssembly") ||
                    value.GetType().FullName.Equals("System.RuntimeTypeHandle") ||
                    value.GetType().FullName.Equals("System.Reflection.RuntimeMethodInfo") ||
                    max_depth == 0 ||
                    depth >= max_depth)
                        continue;
                    else 
                        DumpProperties(value, doc, propertyElement, depth + 1, max_depth);
                } catch(Exception) {
                    // A failure after appending, such as while enumerating a dictionary, keeps the
                    // partial element and moves on to the next property.
                    continue;
                }
            }
        }
    }
}
