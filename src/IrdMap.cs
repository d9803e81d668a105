using System;
using System.Collections.Generic;
using System.IO;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Maps I2C addresses to the IRD files which describe the devices at these addresses.
    /// A file is searched in IrdDirectories, then as given; it is read once and kept.
    /// A file that is a plug-in assembly (*.dll) is loaded as the address's plug-in instead.
    /// </summary>
    public sealed class IrdMap
    {
        /// <summary>
        /// The directories in which IRD files are searched.
        /// </summary>
        readonly List<string> m_ird_directories;

        /// <summary>
        /// The path of the IRD file for each mapped address.
        /// </summary>
        readonly Dictionary<I2cAddress, string> m_ird_files;

        /// <summary>
        /// The devices read so far.
        /// </summary>
        readonly Dictionary<I2cAddress, IrdDevice> m_ird_devices;

        /// <summary>
        /// The plug-ins loaded so far.
        /// </summary>
        readonly Dictionary<I2cAddress, PlugInInterface> m_plugins;

        /// <summary>
        /// Raised when an address is mapped to another IRD file.
        /// </summary>
        public event EventHandler MappingChanged;

        public IrdMap()
        {
            m_ird_directories = new List<string>();
            m_ird_files = new Dictionary<I2cAddress, string>();
            m_ird_devices = new Dictionary<I2cAddress, IrdDevice>();
            m_plugins = new Dictionary<I2cAddress, PlugInInterface>();
        }

        /// <summary>
        /// The directories in which IRD files are searched, in this order.
        /// </summary>
        public List<string> IrdDirectories
        {
            get { return m_ird_directories; }
        }

        /// <summary>
        /// Map an address to an IRD file.
        /// </summary>
        /// <param name="i2c_addr">The I2C address of the device.</param>
        /// <param name="filename">The IRD file, found in IrdDirectories or as given.</param>
        /// <exception cref="ExceptionIrdMap">If the file cannot be found.</exception>
        public void SetIrdFile(I2cAddress i2c_addr, string filename)
        {
            string path = null;

            foreach (string directory in m_ird_directories)
            {
                if (File.Exists(Path.Combine(directory, filename)) == true)
                {
                    path = Path.Combine(directory, filename);
                    break;
                }
            }
            if (path == null && File.Exists(filename) == true)
            {
                path = filename;
            }
            if (path == null)
            {
                throw new ExceptionIrdMap(string.Format("The IRD file \"{0}\" for the I2C address {1} cannot be found.", filename, i2c_addr));
            }

            m_ird_files[i2c_addr] = path;
            m_ird_devices.Remove(i2c_addr);
            m_plugins.Remove(i2c_addr);
            if (MappingChanged != null)
            {
                MappingChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tell whether an IRD file is mapped to the address.
        /// </summary>
        public bool Contains(I2cAddress i2c_addr)
        {
            return m_ird_files.ContainsKey(i2c_addr);
        }

        /// <summary>
        /// Get the device mapped to the address, read from its IRD file at the first call.
        /// </summary>
        /// <returns>The device or null if no IRD file (or a plug-in) is mapped to the address.</returns>
        /// <exception cref="ExceptionIrdMap">If the IRD file cannot be read.</exception>
        public IrdDevice GetIrdDevice(I2cAddress i2c_addr)
        {
            IrdDevice ird_device;

            if (m_ird_files.ContainsKey(i2c_addr) == false || IsPlugInFile(m_ird_files[i2c_addr]) == true)
            {
                return null;
            }
            if (m_ird_devices.TryGetValue(i2c_addr, out ird_device) == false)
            {
                try
                {
                    ird_device = new IrdReader().Read(m_ird_files[i2c_addr]);
                }
                catch (ExceptionIrdReader e)
                {
                    throw new ExceptionIrdMap(e.Message);
                }
                m_ird_devices.Add(i2c_addr, ird_device);
            }
            return ird_device;
        }

        /// <summary>
        /// Get the plug-in mapped to the address, loaded from its assembly at the first call.
        /// </summary>
        /// <returns>The plug-in or null if no plug-in assembly is mapped to the address.</returns>
        /// <exception cref="ExceptionIrdMap">If the plug-in cannot be loaded.</exception>
        public PlugInInterface GetPlugIn(I2cAddress i2c_addr)
        {
            PlugInInterface plugin;

            if (m_ird_files.ContainsKey(i2c_addr) == false || IsPlugInFile(m_ird_files[i2c_addr]) == false)
            {
                return null;
            }
            if (m_plugins.TryGetValue(i2c_addr, out plugin) == false)
            {
                try
                {
                    plugin = new PlugInManager().LoadAssembly(m_ird_files[i2c_addr]);
                }
                catch (ExceptionPlugInManager e)
                {
                    throw new ExceptionIrdMap(e.Message);
                }
                m_plugins.Add(i2c_addr, plugin);
            }
            return plugin;
        }

        /// <summary>
        /// Plug-ins are assemblies (*.dll), as PlugInManager finds them.
        /// </summary>
        static bool IsPlugInFile(string path)
        {
            return string.Equals(Path.GetExtension(path), ".dll", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Get the device mapped to the address, which must come from the same file as the
        /// description that gave manufacturer_hash (the hash code of its manufacturer).
        /// </summary>
        /// <exception cref="ExceptionIrdMap">If no device or another device is mapped to the address.</exception>
        public IrdDevice GetIrdDevice(I2cAddress i2c_addr, int manufacturer_hash)
        {
            IrdDevice ird_device = GetIrdDevice(i2c_addr);

            if (ird_device == null || ird_device.Manufacturer.GetHashCode() != manufacturer_hash)
            {
                throw new ExceptionIrdMap(string.Format("The IRD file for the I2C address {0} does not describe the expected device.", i2c_addr));
            }
            return ird_device;
        }

        /// <summary>
        /// Get the header of the IRD file mapped to the address (only the header is read).
        /// </summary>
        /// <returns>The header as an incomplete device or null if no IRD file is mapped to the address.</returns>
        /// <exception cref="ExceptionIrdMap">If the IRD file cannot be read.</exception>
        public IrdDevice GetIrdFileDescription(I2cAddress i2c_addr)
        {
            if (m_ird_files.ContainsKey(i2c_addr) == false)
            {
                return null;
            }
            try
            {
                return new IrdReader().ReadHeader(m_ird_files[i2c_addr]);
            }
            catch (ExceptionIrdReader e)
            {
                throw new ExceptionIrdMap(e.Message);
            }
        }

        /// <summary>
        /// Get the name shown for the address: the name of the mapped device, or "" if none.
        /// </summary>
        public string GetAlias(I2cAddress i2c_addr)
        {
            IrdDevice ird_device = GetIrdDevice(i2c_addr);

            if (ird_device == null)
            {
                return "";
            }
            return ird_device.Name;
        }
    }
}
