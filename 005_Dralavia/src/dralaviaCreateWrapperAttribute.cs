using System;
using UnityEngine;
using System.Reflection;
using System.IO;

    /// <summary>
    /// This attributes marks a class as an Wrapper.
    /// The Editor checks at startup for all attributes and creates these scripts with a basic implemetation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    [NotConverted]
    [NotRenamed]
    public class dralaviaCreateWrapperAttribute : System.Attribute
    {
        /// <summary>
        /// Create the wrapper script deriving from the given type.
        /// Returns true if the script file was (re-)written.
        /// </summary>
        public bool CreateScript(Type _WrapperFor)
        {
            bool newScript = true;
            string scriptContent;
            bool createdSomething = false;

            if (_WrapperFor != null)
            {
                string nameSpaceAndClassName = _WrapperFor.ToString();

                string className = null;
                string nameSpace = null;

                // Type.ToString gives the full name, so "A.B.Foo" splits into namespace "A.B" and
                // class "Foo". A type without a namespace gets no wrapper, and the method returns
                // false.
                int lastSeperator = nameSpaceAndClassName.LastIndexOf('.');
                if (lastSeperator >= 0)
                {
                    nameSpace = nameSpaceAndClassName.Substring(0, lastSeperator);
                    className = nameSpaceAndClassName.Substring(lastSeperator + 1);
                }
                else
                {
                    CDralaviaDebug.LogError("Creation of wrapper class: namespace missing");
                    return false;
                }

                string outPath;
                string filePath;

                string dataPath = Application.dataPath;
                // For namespace "A.B" and class "Foo" the file is
                // <dataPath>/Wrappers/A.B/WrapperFoo.cs, so each namespace gets its own folder.
                outPath = dataPath + "/" + "Wrappers" + "/" + nameSpace + "/";
                filePath = outPath + "Wrapper" + className + ".cs";

                if (!Directory.Exists(outPath))
                {
                    Directory.CreateDirectory(outPath);
                }

                // create the class
                scriptContent = "using UnityEngine;\n";
                scriptContent += "using System.Collections;\n";
                scriptContent += "\n";
                // The wrapper is an empty class that derives from the marked type, named by its
                // full name.
                scriptContent += "public class Wrapper" + className + " : " + nameSpace + "." + className + "\n";
                scriptContent += "{}\n";

                // check if file exists
                newScript = true;
                // An existing file is rewritten only when its text differs. An identical file
                // leaves the result false, which avoids a needless asset refresh.
                if (File.Exists(filePath))
                {
                    StreamReader streamReader = new StreamReader(filePath);
                    string oldContent = streamReader.ReadToEnd();

                    if (oldContent == scriptContent)
                    {
                        newScript = false;
                    }

                    streamReader.Close();
                }

                // write the class
                if (newScript)
                {
                    CDralaviaDebug.Log("(Re-)Creating Wrapper: " + className + ".cs");

                    StreamWriter writer = new StreamWriter(filePath);
                    if (writer != null)
                    {
                        writer.Write(scriptContent);
                        writer.Close();

                        createdSomething |= true;
                    }
                }
            }

            return createdSomething;
        }


        /// <summary>
        /// For Editor: 
        /// Iterate through all projects classes to find the ones with this attribute to create the dummy implementations
        /// </summary>
        public static void IterateExecutingAssembly()
        {
            // This is set if any wrapper file was written. The project is then refreshed once,
            // after all assemblies are scanned, rather than once per file.
            bool createdSomething = false;

			// Check all Classes for attributes.
            // Iterate over all assemblies in the application.
            // We need this, as we may have the wrapper in a different library e.g. extensions
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Get a list of all the types contained in the assembly
                foreach (Type type in assembly.GetTypes())
                {
                    // Get a list of all the attributes
                    object[] attributes = type.GetCustomAttributes(true);

                    // Check through all the attributes to check for the ones we require
                    foreach (Attribute currentAttribute in attributes)
                    {
                        // Check for the one we require
                        dralaviaCreateWrapperAttribute attrib = currentAttribute as dralaviaCreateWrapperAttribute;

                        // Do some action if the attribute exists
                        if (attrib != null)
                        {
                            createdSomething |= attrib.CreateScript(type);
                                       
                        }
                    }
                }
            }

            // Only refresh when at least one script file was actually written.
            if (createdSomething)
            {
                // Auto-update the project
                CSingleton<CDralaviaDllHelper>.GetInstance().AssetDatabaseRefresh();
            }
        }
    }
