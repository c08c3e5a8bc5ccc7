/*
 * Appends diagnostic entries to a daily text file under a relative log folder, either as an
 * exception record or as a message with a dump of named parameters. Both writers build the same
 * path, create the folder chain if it is absent, append one block, and swallow any failure so
 * logging never passes an error to its caller. GetParametersLog turns each name/value pair into
 * text by reflecting over public instance fields and properties, recursing into members whose type
 * lies outside the System namespace.
 */
namespace TemplatesProvider
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Log Helper
    /// </summary>
    internal static class LogHelper
    {
        #region public properties
        /// <summary>
        /// get .Net date
        /// </summary>
        public static string getDate = DateTime.Now.ToShortDateString();
        #endregion

        #region public static methods

        /// <summary>
        /// Save Log in File
        /// </summary>
        /// <param name="ClassName"></param>
        /// <param name="BlockName"></param>
        /// <param name="Time"></param>
        /// <param name="exception"></param>
        public static void LogException(string ClassName, string BlockName, string Time, Exception exception)
        {
            try
            {
                // The date is read once when the class initializes, so every entry goes to the
                // file named for that day for the life of the process; slashes in the short date
                // would otherwise split the name into folders.
                string Log = @"..\Log\CardLog\" + getDate.Replace("/", "-") + "_prirovioCardLog.txt";

                if (!Directory.Exists(@"..\Log\"))
                {
                    Directory.CreateDirectory(@"..\Log\");
                }
                if (!Directory.Exists(@"..\Log\CardLog\"))
                {
                    Directory.CreateDirectory(@"..\Log\CardLog\");
                }
                // Append mode adds to an existing file or creates it, and FileShare.Write lets
                // other writers hold the file open at the same time.
                var fileStream = new FileStream(Log, FileMode.Append, FileAccess.Write, FileShare.Write);
                var streamWriter = new StreamWriter(fileStream);
                streamWriter.WriteLine("============================Exception=============================");
                streamWriter.WriteLine("Request Time : " + Time);
                streamWriter.WriteLine("Class name : " + ClassName);
                streamWriter.WriteLine("Method name : " + BlockName);
                streamWriter.WriteLine("Exception message : " + exception.Message);
                streamWriter.WriteLine("Exception : " + exception.ToString());
                streamWriter.WriteLine("");
                streamWriter.WriteLine("=================================================================");
                streamWriter.WriteLine("");
                // Closing the writer flushes its buffer; without this the appended text could be
                // lost.
                streamWriter.Close();
                fileStream.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Save Log in File
        /// </summary>
        /// <param name="ClassName"></param>
        /// <param name="BlockName"></param>
        /// <param name="Time"></param>
        /// <param name="msg"></param>
        /// <param name="parameters"></param>
        public static void Log(string ClassName, string BlockName, string Time, string msg, params (string, object)[] parameters)
        {
            // Uses the same path and folder handling as LogException, but writes the message and a
            // parameter dump instead of exception details.
            try
            {
                string Log = @"..\Log\CardLog\" + getDate.Replace("/", "-") + "_prirovioCardLog.txt";

                if (!Directory.Exists(@"..\Log\"))
                {
                    Directory.CreateDirectory(@"..\Log\");
                }
                if (!Directory.Exists(@"..\Log\CardLog\"))
                {
                    Directory.CreateDirectory(@"..\Log\CardLog\");
                }
                var fileStream = new FileStream(Log, FileMode.Append, FileAccess.Write, FileShare.Write);
                var streamWriter = new StreamWriter(fileStream);
                streamWriter.WriteLine("Request Time : " + Time);
                streamWriter.WriteLine("Class name : " + ClassName);
                streamWriter.WriteLine("Method name : " + BlockName);
                // With no parameters the label is dropped and an empty line is written in its
                // place.
                streamWriter.WriteLine((parameters.Length == 0 ? "" : "Parameters : ") + GetParametersLog(parameters));
                streamWriter.WriteLine("Message : " + msg);
                streamWriter.WriteLine("=================================================================");
                streamWriter.WriteLine("");
                streamWriter.Close();
                fileStream.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Example: ("card", c), where c is of a type Card with a public int property Id equal to
        /// 5, gives "Card(card) =&gt; Id = 5 , ", and each pair ends with a line break.
        /// </summary>
        public static string GetParametersLog(params (string, object)[] parameters)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (var parameter in parameters)
            {
                var fields = from property in parameter.Item2.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                             select new { Name = property.Name, Value = property.GetValue(parameter.Item2), Type = property.FieldType };
                var properties = from property in parameter.Item2.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                 where property.GetIndexParameters().Length == 0
                                 select new { Name = property.Name, Value = property.GetValue(parameter.Item2, null), Type = property.PropertyType };
                // Union also drops entries that are equal in name, value and type, since anonymous
                // types compare by all their members.
                var paramsList = fields.Union(properties);
                // A value with no public fields or properties, such as an int, is written as "name
                // = value". A string still has Length, so it is logged as "String(name) => Length
                // = n , ".
                if (paramsList == null || (paramsList != null && paramsList.Any() == false))
                    stringBuilder.Append(parameter.Item1 + " = " + parameter.Item2?.ToString());
                foreach (var param in paramsList)
                {
                    // Members of non-System types are expanded recursively under the member's
                    // name, while a null value falls through to the last branch and prints as
                    // empty.
                    if (param.Type.Namespace.Equals("System", StringComparison.InvariantCultureIgnoreCase) == false && param.Value != null)
                        stringBuilder.Append(parameter.Item2.GetType().Name + "(" + parameter.Item1 + ")" + " => " + GetParametersLog((param.Name, param.Value)));
                    else if (param.Value != null && param.Type.IsArray)
                    {
                        // Arrays print each element's ToString result followed by " , ".
                        stringBuilder.Append(parameter.Item2.GetType().Name + "(" + parameter.Item1 + ")" + " => " + param.Name + " = ");
                        foreach (var item in (param.Value as System.Collections.IEnumerable).Cast<Object>().Select(x => x.ToString()).ToArray())
                            stringBuilder.Append(item.ToString() + " , ");
                    }
                    else
                        stringBuilder.Append(parameter.Item2.GetType().Name + "(" + parameter.Item1 + ")" + " => " + param.Name + " = " + param.Value?.ToString() + " , ");
                }
                stringBuilder.AppendLine();
            }

            return stringBuilder.ToString();
        }
        #endregion
    }
}
