/*
 * Finds and loads I2C plug-in assemblies. PlugInManager keeps a list of search directories, and
 * GetPlugInFiles walks each of them and all their subdirectories for .dll files. Each file is
 * loaded through LoadAssemblyBackend, and the plug-in's supported device is recorded together with
 * its file path. LoadAssembly first tries the filename as given; if that fails, it looks for a
 * discovered file with the same file name and loads that. Load failures are wrapped in
 * ExceptionPlugInManager, but during discovery they are collected as messages instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using brabevex.I2cApi.DotNet;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Thrown when an assembly cannot be loaded or yields no usable PlugIn instance; the inner
    /// exception, when given, is the original load failure.
    /// </summary>
    public class ExceptionPlugInManager : Exception
    {
        public ExceptionPlugInManager(string msg, System.Exception inner_exception)
            : base(msg, inner_exception) {}

        public ExceptionPlugInManager(string msg)
            : base(msg) {}
    }
    public sealed class PlugInManager
    {
        /// <summary>
        /// Pairs a plug-in's device description with the path it was loaded from; the constructor
        /// shares the source's I2cAddresses list rather than copying it.
        /// </summary>
        public sealed class Device : ICloneable 
        {
            public Device(PlugInInterface.Device plugin_infos, String filename)
            {
                this.Manufacturer = plugin_infos.Manufacturer;
                this.Name = plugin_infos.Name;
                this.Description = plugin_infos.Description;
                this.I2cAddresses = plugin_infos.I2cAddresses;
                this.Filename = filename;
            }
            public Object Clone()
            {
                // Going through PlugInInterface.Device builds a new address list, so the clone
                // does not share I2cAddresses with this instance.
                return new Device(
                    new PlugInInterface.Device(this.Manufacturer,
                                               this.Name,
                                               this.Description,
                                               this.I2cAddresses),
                    this.Filename.Clone() as String);
            }
            public String Filename { get; set; }

            public List<I2cAddressRange> I2cAddresses { get; set; }
            public String Manufacturer { get; set; }
            public String Name { get; set; }
            public String Description { get; set; }
        };

        public List<String> PlugInDirectories
        {
            set
            {
                // The setter refills the existing list instead of replacing it, so the getter
                // keeps returning the same list object.
                m_dirs.Clear();
                foreach (String dir in value)
                {
                    m_dirs.Add(dir.Clone() as String);
                }
            }
            get { return m_dirs; }
        }

        public PlugInManager()
        {
            m_dirs = new List<String>();
        }

        /// <summary>
        /// The path is tried as given first, and any ExceptionPlugInManager from that attempt is
        /// swallowed. For example, "foo.dll" that is absent from the working directory can still be
        /// found as a discovered "dirs/sub/foo.dll" and loaded from there.
        /// </summary>
        public PlugInInterface LoadAssembly(String filename)
        {
            PlugInInterface plugin_interface = null;
            try
            {
                plugin_interface = LoadAssemblyBackend(filename);
            }
            catch(ExceptionPlugInManager)
            {
            }
            if(null != plugin_interface)
            {
                return plugin_interface;
            }
            // If no discovered file matches, the original name comes back, so the second attempt
            // repeats the first and its exception propagates to the caller.
            filename = FindPlugInFile(filename);
            plugin_interface = LoadAssemblyBackend(filename);
            return plugin_interface;
        }

        /// <summary>
        /// Results from each directory are appended in directory order; when errors is null, load
        /// failures are dropped without any record.
        /// </summary>
        public List<PlugInManager.Device> GetPlugInFiles(IList<String> errors) 
        {
            List<PlugInManager.Device>  full_list     
                                = new List<PlugInManager.Device>();
            List<PlugInManager.Device>  list;
            foreach (String path in m_dirs)
            {
                list = GetPlugInFilesBackend(path, errors);
                full_list.AddRange(list);
            }
            return full_list;
        }
        private String FindPlugInFile(String filename)
        {
            // Full discovery runs here, loading every plug-in in every directory, only to compare
            // file names; the first case-sensitive match wins.
            List<PlugInManager.Device> file_list = GetPlugInFiles(null);
            String deviceFilename = Path.GetFileName(filename);
            foreach (PlugInManager.Device current_device in file_list)
            {
                if (String.Equals(Path.GetFileName(current_device.Filename),
                                  deviceFilename))
                {
                    return current_device.Filename;
                }
            }
            return filename;
        }

        private PlugInInterface LoadAssemblyBackend(String filename)
        {
            PlugInInterface plugin_interface = null;
            try
            {
                Assembly assembly = 
                    System.Reflection.Assembly.LoadFrom(filename);
                // Only a type named exactly "PlugIn", with no namespace, is instantiated;
                // CreateInstance returns null when no such type exists, and the cast gives null
                // when it does not derive from PlugInInterface.
                plugin_interface = 
                    assembly.CreateInstance("PlugIn") as PlugInInterface;
            }
            catch(System.Exception ex)
            {
                // Any loader or constructor exception is rewrapped with the filename so callers
                // only need to catch ExceptionPlugInManager.
                throw new ExceptionPlugInManager(
                    String.Format(
                        "Failed to load the plug-in \"{0}\". {1}"
                        , filename
                        , ex.Message
                    ), ex); 
            }
            if(null == plugin_interface)
            {
                throw new ExceptionPlugInManager(
                     String.Format(
                            "Failed to load the plug-in \"{0}\"."
                            , filename));
            }
            return plugin_interface;
        }
        private List<PlugInManager.Device> 
                GetPlugInFilesBackend(String dir, IList<String> errors)
        {
            PlugInManager.Device device = null;
            List<String> full_list      = new List<String>();
            List<PlugInManager.Device> device_list      
                                        = new List<PlugInManager.Device>();
            // A missing directory is not an error and simply yields an empty list.
            if(false == Directory.Exists(dir))
            {
                //No plug-in here.
                return device_list;
            }
            // AllDirectories lists every nested subdirectory, each scanned at its top level only,
            // and the root is scanned afterwards, so each dll appears once, subdirectory files
            // first.
            String[] sub_directories    
                     = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
            for(int index = 0 ; index < sub_directories.Length ; ++ index)
            {
                String[] list = Directory.GetFiles(sub_directories[index], "*.dll");
                full_list.AddRange(list);
            }
            String[] my_list = Directory.GetFiles(dir, "*.dll");
            full_list.AddRange(my_list);
            foreach (String file_name in full_list) 
            {
                try
                {
                    PlugInInterface plugin_interface
                                            = LoadAssemblyBackend(file_name);
                    // SupportedDevice runs plug-in code and may throw anything; that is why the
                    // general handler below exists alongside the ExceptionPlugInManager one.
                    device = new PlugInManager.Device(
                            plugin_interface.SupportedDevice,
                            file_name);
                }
                catch(ExceptionPlugInManager ex)
                {
                    if(null != errors)
                    {
                        errors.Add(ex.Message);
                    }
                    // A failed file is skipped, so one broken plug-in does not stop discovery of
                    // the others.
                    continue;
                }
                catch(Exception ex)
                {
                    if(null != errors)
                    {
                        errors.Add(
                            String.Format(
                                    "Failed to load the plug-in \"{0}\". {1}"
                                    , file_name
                                    , ex.Message));
                    }
                    continue;
                }
                device_list.Add(device);
            }
            return device_list;
        }
        private readonly List<String> m_dirs;
    };
    //End of class PlugInManager
}
//End of namespace
