// Stands in for Unity's UnityEngine.Resources: data tables from the Game assembly's embedded src/Resources/**/*.txt; sprites and clips as blank placeholders.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// A table file "Data/X" (embedded resource of that name) reads as: line 1 the class name, line 2
    /// the Param column names, then one row per record, all tab separated.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Unity loads a serialized asset here; this stub only parses an embedded text table into a
        /// new object.
        /// </summary>
        public static Object Load(string path)
        {
            return LoadTable(path);
        }

        /// <summary>
        /// Sprite and AudioClip: a blank one named by the path. Anything else: the table at path, or null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            // Any path yields a blank Sprite or AudioClip here, even one with no asset behind it,
            // whereas Unity returns null for a path it cannot find.
            if (typeof(T) == typeof(Sprite)) return (T)(Object)new Sprite { name = path };
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip { name = path };
            return LoadTable(path) as T;
        }

        /// <summary>
        /// The table becomes a new ScriptableObject holding one sheet, named by the last path
        /// segment; bad table data throws, which Unity's loader has no counterpart for.
        /// </summary>
        private static Object LoadTable(string path)
        {
            Assembly assembly = typeof(Resources).Assembly;
            Stream stream = assembly.GetManifestResourceStream(path) ?? assembly.GetManifestResourceStream(path.Replace('/', '\\'));
            if (stream == null) return null;
            string[] lines;
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                lines = reader.ReadToEnd().Replace("\r\n", "\n").Split('\n');
            }

            string sheetName = path.Substring(path.LastIndexOf('/') + 1);
            Type entityType = assembly.GetType(lines[0].Trim());
            if (entityType == null) throw new InvalidDataException(path + ": no class " + lines[0].Trim());
            ScriptableObject entity = ScriptableObject.CreateInstance(entityType);
            entity.name = sheetName;

            FieldInfo sheetsField = entityType.GetField("sheets");
            var sheets = (IList)sheetsField.GetValue(entity);
            Type sheetType = sheetsField.FieldType.GetGenericArguments()[0];
            object sheet = Activator.CreateInstance(sheetType);
            sheetType.GetField("name").SetValue(sheet, sheetName);
            FieldInfo listField = sheetType.GetField("list");
            var rows = (IList)listField.GetValue(sheet);
            sheets.Add(sheet);

            Type paramType = listField.FieldType.GetGenericArguments()[0];
            string[] columns = lines[1].Split('\t');
            var fields = new FieldInfo[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                fields[i] = paramType.GetField(columns[i].Trim());
                if (fields[i] == null) throw new InvalidDataException(path + ": " + paramType + " has no field " + columns[i]);
            }

            for (int n = 2; n < lines.Length; n++)
            {
                if (lines[n].Length == 0) continue;
                string[] cells = lines[n].Split('\t');
                if (cells.Length > columns.Length) throw new InvalidDataException(path + " line " + (n + 1) + ": more cells than columns");
                object row = Activator.CreateInstance(paramType);
                for (int i = 0; i < cells.Length; i++)
                {
                    fields[i].SetValue(row, Parse(cells[i], fields[i].FieldType));
                }
                rows.Add(row);
            }
            return entity;
        }

        private static object Parse(string cell, Type type)
        {
            if (type == typeof(string)) return Unescape(cell);
            if (cell.Trim().Length == 0) return Activator.CreateInstance(type);
            if (type == typeof(int)) return int.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
            throw new InvalidDataException("unsupported column type " + type);
        }

        private static string Unescape(string cell)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < cell.Length; i++)
            {
                char ch = cell[i];
                if (ch == '\\' && i + 1 < cell.Length)
                {
                    char next = cell[++i];
                    sb.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }
    }
}
