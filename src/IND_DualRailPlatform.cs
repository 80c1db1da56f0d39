/*
 * Builds a library from a template file that sits beside the host executable, fills three
 * placeholders, and loads the result by reflection the first time the class is used. The static
 * constructor first decides whether to recompile, then compiles through the C# code provider when
 * needed, and finally resolves four methods and one object that the public methods forward to. The
 * library is rebuilt only when it is absent beside this assembly or older than the template. All
 * instances share that one loaded object through static fields.
 */
namespace Subassembly
{
    using System;
    using System.Reflection;
    using System.Windows.Forms;       

    using Application = System.Windows.Forms.Application;
    using System.CodeDom.Compiler;
    using Microsoft.CSharp;
    using System.IO;
    using System.Linq;
      
    internal class IND_DualRailPlatform
    {
        #region Private members        

        /// <summary>
        /// The single object created from the loaded type; every public method invokes its method
        /// on this shared object, whichever instance is called.
        /// </summary>
        private static System.Object _subassemblyProxy;
        private static System.Reflection.MethodInfo _DrawMethod;
        private static System.Reflection.MethodInfo _GetLogicalNamesMethod;
        private static System.Reflection.MethodInfo _GetInputParametersMethod;
        private static System.Reflection.MethodInfo _GetOutputParametersMethod;              
        #endregion
        //------------------------------------------------------------------
        static IND_DualRailPlatform()
        {
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;   
            
            // The output library is placed beside this assembly, while the template is looked up
            // beside the running executable, so the two can be in different folders.
            string subassemblyPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string outputDLLPath = Path.Combine(subassemblyPath, @"5e266cc4b67744749073add3931f766c_Proxy.dll");
            string hostPath = Path.GetDirectoryName(Application.ExecutablePath);            
            string templateFile = Path.Combine(hostPath, @"ProxyDllTemplate.tpl");

            bool bRecompileProxy = false;
            // Rebuild when the library is missing; when it exists, rebuild only if a template
            // exists and was written later, e.g. a template written at 10:05 and a library at
            // 10:00 triggers a rebuild.
            if (!File.Exists(outputDLLPath)) 
                bRecompileProxy = true;
            else
            {
                if (File.Exists(templateFile))
                {
                    DateTime outputProxyDLLTime = File.GetLastWriteTime(outputDLLPath);
                    DateTime templateTime = File.GetLastWriteTime(templateFile);
                    if (outputProxyDLLTime < templateTime)
                        bRecompileProxy = true;
                }
            }

            if (bRecompileProxy)
            {
                string sourceCodes = File.ReadAllText(templateFile);
                // Each placeholder is replaced everywhere it occurs in the template text before
                // compiling.
                sourceCodes = sourceCodes.Replace("%SubassemblyClassName_Proxy%", "IND_DualRailPlatform");
                sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "5e266cc4b67744749073add3931f766c");
                sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.5.131.0");                

                string assemblyWindowsForms = @"System.Windows.Forms.dll";
                string assemblyMicrosoftCSharp = @"Microsoft.CSharp.dll";
                string assemblySystem = @"System.dll";
                string[] assembliesReferenced = new string[] { assemblyWindowsForms, assemblyMicrosoftCSharp, assemblySystem };

                // Removes the outdated library before a new one is written to the same path.
                if (File.Exists(outputDLLPath))
                    File.Delete(outputDLLPath);

                CompileCodes(sourceCodes, assembliesReferenced, outputDLLPath);
            }
               
            InitializeMethods(outputDLLPath);
        }

        //------------------------------------------------------------------
        private static void InitializeMethods(string dllFile)
        {
            // A load or lookup failure throws out of the static constructor with its cause.
            try
            {                
                Assembly proxyAsm = System.Reflection.Assembly.LoadFrom(dllFile);
                // Passing true makes a missing type throw, so the catch below reports it.
                Type subType = proxyAsm.GetType("Autodesk.SubassemblyComposer.CivilRuntime.IND_DualRailPlatform", true);
                // Each lookup is by name only; a name with several public overloads throws
                // AmbiguousMatchException, which the catch wraps.
                _DrawMethod = subType.GetMethod("Draw");
                _GetLogicalNamesMethod = subType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = subType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = subType.GetMethod("GetOutputParameters");
                // Activator.CreateInstance needs a public parameterless constructor on the loaded
                // type.
                _subassemblyProxy = Activator.CreateInstance(subType);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Failed to load the proxy from " + dllFile + "!", e);
            }
        }

        /// <summary>
        /// Compiles one source string into a library at outputDLLPath against the given references;
        /// on any compile error it throws with every error listed one per line, so the constructor
        /// does not go on to load a failed build.
        /// </summary>
        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The true argument adds debug information to the library.
            CompilerParameters cp = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            // Produces a library rather than an executable.
            cp.GenerateExecutable = false;

            // Invoke compilation of the source file.
            using (CSharpCodeProvider csc = new CSharpCodeProvider())
            {
                CompilerResults cr = csc.CompileAssemblyFromSource(cp, new string[] { sourceCodes });

                if (cr.Errors.HasErrors)
                {
                    throw new ApplicationException("Failed to compile assembly from source!" + Environment.NewLine
                        + string.Join(Environment.NewLine, cr.Errors.Cast<CompilerError>()));
                }
            }
        }

        public void Draw() 
        { 
            // Invokes with no arguments and ignores the return value; a target that takes
            // parameters makes Invoke throw.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetLogicalNames() 
        { 
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null); 
        }
        public void GetOutputParameters() 
        { 
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null); 
        }
        public void GetInputParameters() 
        { 
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null); 
        }
        
    }
}
