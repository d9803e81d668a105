using System;
using System.Collections.Generic;
using brabevex.I2cApi.DotNet;

namespace brabevex.I2cApi.DotNet
{
    // The plug-in's interface for the communication with the I2C software.
    public abstract class PlugInInterface
    {
        // Constructor of the device. Creates a device.
        // @param manufacturer The manufacturer name.
        // @param name The part number of the supported device .
        // @param description Description of supported device.
        // @param i2c_addresses The I2C addresses of the supported device.
        public sealed class Device : ICloneable
        {
            /// <summary>
            /// Builds the description a plug-in reports about the chip it supports.
            /// </summary>
            public Device(String manufacturer,
                   String name,
                   String description,
                   IEnumerable<I2cAddressRange> i2c_addresses
            ) {
                // Clone on a null string throws NullReferenceException, so all three strings are
                // required.
                this.Manufacturer = manufacturer.Clone() as String;
                this.Name = name.Clone() as String;
                this.Description = description.Clone() as String;
                // The address ranges are copied into a new list, so later changes to the caller's
                // collection do not reach this device.
                this.I2cAddresses = new List<I2cAddressRange>(i2c_addresses);
            }
            // Get a copy.
            public Object Clone()
            { 
                // Passing this device's list to the constructor gives the copy its own list
                // instance.
                return new Device(this.Manufacturer,
                                  this.Name,
                                  this.Description,
                                  this.I2cAddresses);
            }
            /// Manufacturer of the supported device.	
            public String Manufacturer { get; set; }

            /// Part number of the supported device.	
            public String Name { get; set; }

            /// Short device description.	
            public String Description { get; set; }

            // I2C addresses of the supported device.
            public List<I2cAddressRange> I2cAddresses { get; set; }
        };
        //End of class Device

        // Supported device.
        public abstract Device SupportedDevice { get; }

        // Recover data.
        // Called to interpret to raw data into a displayable string.
        // The plug-in interpretation shouldn't contain external call.
        // This includes looking at every subsequent raw data trace, even if
        // those traces should be invisible to the plug-in.
        // @param data Raw data to interprete.
        // @param index Index of the raw data trace to interpret.
        // @return String format corresponding to the raw data.
        public abstract String InterpretData(PlugInRawTraceData data, int index);

        // Receive the hardware infos for this plug-in.
        // @param hardware_infos The information about the hardware used to query
        // this plug-in.
        public virtual HardwareInfo HardwareInfo { set {} }
    };
    //End of class PlugInInterface
}
//End of namespace
