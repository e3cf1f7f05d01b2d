/*
 * Wraps one .NET resources file as a key/value store: a ResourceReader stays open on the file,
 * reads scan it linearly, and every write reads all entries into a Hashtable, closes the reader,
 * rewrites the whole file with ResourceWriter, and reopens the reader. The reader must be open
 * (via the file-name constructor, FileName or ResourceImFromFile) before any read; the
 * parameterless constructor leaves it null. Parameter helpers fetch a string entry and split it on
 * backslashes into the token array ParameterInfo is built from. Failures are reported through the
 * console or a message box rather than thrown, except for missing keys.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Resources;
using System.Collections.Generic;
using System.IO;
using Library;

namespace Library
{
    public class ResourceIM : IResourceIM
    {
        private IDictionaryEnumerator _enumerator;
        private ResourceReader _resourceReader;
        private string _fileName;


        /// <summary>
        /// Get returns a snapshot: all entries are copied into a Hashtable first, so later writes
        /// to the file do not affect it. Set replaces the file's entire contents with the remaining
        /// items of the given enumerator, starting from its current position, then reopens the
        /// reader.
        /// </summary>
        public IDictionaryEnumerator Enumerator
        {
            get
            {
                Hashtable h = new Hashtable();
                try
                {
                    _enumerator = _resourceReader.GetEnumerator();
                    while (_enumerator.MoveNext())
                    {
                        h.Add(_enumerator.Key, _enumerator.Value);
                    }
                }
                catch (FileNotFoundException)
                {
                    Console.WriteLine($"Ресурс файл {_fileName} не найден");
                }
                return (h.GetEnumerator());
            }
            set
            {
                _enumerator = value;
                if (_resourceReader != null)
                    _resourceReader.Close();
                ResourceWriter resourceWriter = new ResourceWriter(_fileName);
                while (_enumerator.MoveNext())
                {
                    resourceWriter.AddResource((string)_enumerator.Key, _enumerator.Value);
                }
                resourceWriter.Generate();
                resourceWriter.Close();
                _resourceReader = new ResourceReader(_fileName);
            }
        }

        public string FileName
        {
            get { return _fileName; }
            // Setting the name closes the current reader and opens or creates the new file.
            set { ResourceImFromFile(value); }
        }

        public ResourceIM(string fileName)
        {
            ResourceImFromFile(fileName);
        }

        /// <summary>
        /// If the file does not exist, it is created empty and then written as an empty resource
        /// set so that ResourceReader can open it. Other errors only show a message box, leaving
        /// _resourceReader closed or null.
        /// </summary>
        public void ResourceImFromFile(string fileName)
        {
            if (_resourceReader != null)
                _resourceReader.Close();
            _fileName = fileName;
            try
            {
                _resourceReader = new ResourceReader(_fileName);
            }
            catch (FileNotFoundException)
            {
                FileStream fs = System.IO.File.Open(_fileName, FileMode.CreateNew); // создаём файл ресурсов
                fs.Close();
                ResourceWriter resourceWriter = new ResourceWriter(_fileName);
                resourceWriter.Close();
                _resourceReader = new ResourceReader(_fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public ResourceIM()
        {
        }

        public void Close()
        {
            if (_resourceReader != null)
                _resourceReader.Close();
        }

        /// <summary>
        /// Получение наименования устройства по значению ИД
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="pathRes"></param>
        /// <returns></returns>
        public static string GetDeviceName(ushort deviceID, string pathRes)
        {
            ResourceIM resourceIm;
            // Looks in the Resource folder beside the path given: for "C:\app\prog.exe" it
            // searches "C:\app\Resource\", and an empty path searches "\Resource\". A non-empty
            // path without a backslash makes Substring throw.
            string[] arrayRes = Directory.GetFiles((pathRes.Length==0 ? "" : pathRes.Substring(0, pathRes.LastIndexOf('\\'))) + @"\Resource\", "*.resx");
            string nameFile=null;
            foreach (var file in arrayRes)
            {
                nameFile = Path.GetFileNameWithoutExtension(file);
                // File names are matched to the id as four uppercase hex digits, e.g. id 26
                // matches 001A; the Name entry of the first match is returned, otherwise null.
                if (nameFile == deviceID.ToString("X4"))
                {
                    resourceIm = new ResourceIM(file);
                    nameFile = (string)resourceIm.GetObject("Name");
                    resourceIm.Close();
                    break;
                }
                nameFile = null; 
            }
            return (nameFile);
        }


        public IDictionaryEnumerator GetEnumerator()
        {
            return Enumerator;
        }
        
        /// <summary>
        /// Linear search by key; throws KeyNotFoundException if absent.
        /// </summary>
        public object GetObject(string nameObject)
        {
            IDictionaryEnumerator enumerator = _resourceReader.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (enumerator.Key.ToString() == nameObject)
                {
                    return enumerator.Value;
                }
            }
            throw new KeyNotFoundException("Объекта с ключом " + nameObject + " не существует");
        }
        /// <summary>
        /// The short is reinterpreted as unsigned, so -1 becomes 65535.
        /// </summary>
        public ParameterInfo GetParameter(string nameObject, short value)
        {
            return new ParameterInfo(GetFormatString(nameObject), (ushort)value);
        }
        public ParameterInfo GetParameter(string nameObject)
        {
            return (new ParameterInfo(GetFormatString(nameObject)));
        }

        public List<ParameterInfo> GetParameters()
        {
            List<ParameterInfo> parameterInfos = new List<ParameterInfo>();
            string[] str = new string[1];
            IDictionaryEnumerator enumerator = _resourceReader.GetEnumerator();

            while (enumerator.MoveNext())
            {
                str[0] = enumerator.Key.ToString();
                // LastIndexOf(x) == 0 means x occurs only at the start, so "A12" matches but "AA1"
                // does not; keys starting with F or other letters are skipped.
                if (str[0].LastIndexOf("parameter") == 0 || str[0].LastIndexOf("A") == 0 || str[0].LastIndexOf("B") == 0 || str[0].LastIndexOf("C") == 0 || str[0].LastIndexOf("D") == 0 || str[0].LastIndexOf("E") == 0 || str[0].LastIndexOf("G") == 0)
                {
                    str[0] = enumerator.Value.ToString();
                    if (str[0] != null) str = str[0].Split('\\');
                    parameterInfos.Add(new ParameterInfo(str));
                }
            }
            return (parameterInfos);
        }
        /// <summary>
        /// A value that is not a string gives a one-element array holding null.
        /// </summary>
        public string[] GetFormatString(string nameObject)
        {
            string[] str = new string[1];
            str[0] = GetObject(nameObject) as string;
            if (str[0] != null) str = str[0].Split('\\');
            return (str);
        }

        /// <summary>
        /// Replaces the value under an existing key or adds a new key, then rewrites the file;
        /// Hashtable does not keep the original entry order. The reader is recreated at the end on
        /// every path, including after a shown error.
        /// </summary>
        public void SetObject(string nameObject, object o)
        {
            try
                {
                IDictionaryEnumerator enumerator = _resourceReader.GetEnumerator();
                Hashtable h = new Hashtable();
                bool isNew = true;
                while (enumerator.MoveNext())
                {
                    if (enumerator.Key.ToString() == nameObject)
                    {
                        isNew = false;
                        h.Add(enumerator.Key, o);
                        Console.WriteLine($"Объект {enumerator.Key} был изменен");
                    }
                    else
                    {
                        h.Add(enumerator.Key, enumerator.Value);
                    }
                }

                if (isNew)
                {
                    h.Add(nameObject, o);
                    Console.WriteLine($"Объект {nameObject} был добавлен");
                }

                if (_resourceReader !=null ) _resourceReader.Close();
                ResourceWriter resourceWriter = new ResourceWriter(_fileName);
                enumerator = h.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    resourceWriter.AddResource((string)enumerator.Key, enumerator.Value);
                }
                resourceWriter.Generate();
                resourceWriter.Close();
            }
            catch (FileNotFoundException)
            {
                ResourceWriter resourceWriter = new ResourceWriter(_fileName);
                resourceWriter.AddResource(nameObject, o);
                resourceWriter.Close();
                Console.WriteLine($"Объект {nameObject} был добавлен");
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            _resourceReader = new ResourceReader(_fileName);
        }
    }
}
