using System;
using System.Collections;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
    public sealed partial class IrdDevice : System.ICloneable
    {
        /// <summary>
        ///  Container for type definitions.
        /// </summary>
        public abstract partial class Type : System.ICloneable
        {
            /// <summary>
            /// Default class constructor.
            /// </summary>
            public Type() { id = ""; }
        }

        /// <summary>
        ///  Container for int type definitions.
        /// </summary>
        public sealed partial class TypeInt : IrdDevice.Type
        {

            public sealed partial class ValueNameUInt32 : System.ICloneable
            {
                /// <summary>
                /// A new range starts with an empty name so that Clone can call name.Clone()
                /// without a null check; start and stop keep their field defaults.
                /// </summary>
                public ValueNameUInt32() { name = ""; }

                /// <summary>
                /// Clone method.
                /// </summary>
                public object Clone()
                {
                    // The copy is independent of this range, so later edits to start, stop or name
                    // on one side do not show on the other.
                    ValueNameUInt32 t = new ValueNameUInt32();
                    t.start = start;
                    t.stop = stop;
                    t.name = name.Clone() as string;
                    return t;
                }

                /// <summary>
                /// Method to validate, if the given value with in the range of valid
                /// values for this range.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
                public bool Contains(uint value)
                {
                    // Both bounds are inclusive: a range with start 10 and stop 20 contains 10 and
                    // 20, and a range with start equal to stop holds exactly one value.
                    if ((value >= start) && (value <= stop))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Method to compute, if a given range is overlapping with this one.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
                public bool IsOverlapping(ValueNameUInt32 range)
                {
                    // Two inclusive ranges overlap unless one lies wholly after the other. For
                    // example, 0..9 and 9..20 overlap at 9, but 0..9 and 10..20 do not.
                    if (range.start > stop) return false;
                    // This test assumes start is not greater than stop in both ranges; a reversed
                    // range gives results that do not match its intended span.
                    return ((range.stop >= start) ? true : false);
                }
            }

            public sealed partial class ValueNameInt32 : System.ICloneable
            {
                /// <summary>
                /// Default class constructor.
                /// </summary>
                public ValueNameInt32() { name = ""; }

                /// <summary>
                /// Clone method.
                /// </summary>
                public object Clone()
                {
                    ValueNameInt32 t = new ValueNameInt32();
                    t.start = start;
                    t.stop = stop;
                    t.name = name.Clone() as string;
                    return t;
                }

                /// <summary>
                /// Method to validate, if the given value with in the range of valid
                /// values for this range.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
                public bool Contains(int value)
                {
                    // This uses a signed comparison, so a range of -5..5 contains -1. The unsigned
                    // class does the same test over uint values.
                    if ((value >= start) && (value <= stop))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Method to compute, if a given range is overlapping with this one.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
                public bool IsOverlapping(ValueNameInt32 range)
                {
                    // This applies the same rule for inclusive bounds as the unsigned version,
                    // compared as signed values.
                    if (range.start > stop) return false;                            
                    return ((range.stop >= start) ? true : false);
                }
            }

            /// <summary>
            /// By default the type is a one-wide unsigned integer limited to 0..255. The signed
            /// bounds and the divider keep their field defaults until they are set.
            /// </summary>
            public TypeInt() 
            {
                width = 1;
                start_range_u = 0;
                stop_range_u = 255;
                signed_value = false;
                value_names = new ArrayList(); 
            }
         
            /// <summary>
            /// Clone method.
            /// </summary>
            public sealed override object Clone()
            {
                IrdDevice.TypeInt t = new IrdDevice.TypeInt();
                t.id = (string)id.Clone();
                t.width = width;
                t.start_range_u = start_range_u;
                t.stop_range_u = stop_range_u;
                t.start_range_s = start_range_s;
                t.stop_range_s = stop_range_s;
                t.signed_value = signed_value;
                t.divider = divider;
                // ArrayList.Clone is a shallow copy, so the clone shares the range objects with
                // this instance; a change to a shared range's bounds or name shows in both.
                t.value_names = (ArrayList)value_names.Clone();
                return t;
            }

            /// <summary>
            /// Method to determine, if the given value is in a defined sub range.
            /// If so, the name of that sub range is returned, else empty string.
            /// </summary>
            public string GetValueName(int val)
            {                
                // Ranges are checked in list order and the first match wins, so if ranges overlap,
                // the one added earlier supplies the name.
                int i;
                for (i = 0; i < value_names.Count; i++)
                {
                    // The "as" cast gives null for an element that is not a ValueNameInt32, and
                    // the next line then throws. This overload expects the list to hold only
                    // signed ranges.
                    IrdDevice.TypeInt.ValueNameInt32 range = 
                        value_names[i] as IrdDevice.TypeInt.ValueNameInt32;
                    if (range.Contains(val) == true) return range.name;
                }   
                // An empty string means no range matched, which includes the case of an empty
                // list.
                return "";                                                       
            }

            /// <summary>
            /// Method to determine, if the given value is in a defined sub range.
            /// If so, the name of that sub range is returned, else empty string.
            /// </summary>
            public string GetValueName(uint val)
            {
                // This overload expects value_names to hold only ValueNameUInt32 entries; an
                // element of the other range type becomes null through "as" and fails on Contains.
                int i;
                for (i = 0; i < value_names.Count; i++)
                {
                    IrdDevice.TypeInt.ValueNameUInt32 range = 
                        value_names[i] as IrdDevice.TypeInt.ValueNameUInt32;
                    if (range.Contains(val) == true) return range.name;       
                }                       
                return "";                                                       
            }
        }

        public sealed partial class TypeAscii : IrdDevice.Type
        {
            public sealed partial class Range : System.ICloneable
            {
                /// <summary>
                /// Clone method.
                /// </summary>
                public object Clone()
                {
                    Range t = new Range();
                    t.start = start;
                    t.stop = stop;
                    return t;
                }

                /// <summary>
                /// Method to validate, if the given value with in the range of valid
                /// values for this range.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
                public bool Contains(uint value)
                {
                    // The character code is compared against inclusive bounds, so start and stop
                    // are both accepted.
                    if ((value >= start) && (value <= stop))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Method to compute, if a given range is overlapping with this one.
                /// </summary>
                [return: MarshalAs(UnmanagedType.U1)]
                public bool IsOverlapping(Range range)
                {
                    if (range.start > stop) return false;
                    return ((range.stop >= start) ? true : false);
                }
            }

            /// <summary>
            /// A new type has no ranges, so IsValid rejects every character until at least one
            /// range is added.
            /// </summary>
            public TypeAscii() { ranges = new ArrayList(); }

            /// <summary>
            /// Clone method.
            /// </summary>
            public sealed override object Clone()
            {
                IrdDevice.TypeAscii t = new IrdDevice.TypeAscii();
                t.id = (string)id.Clone();
                // This is a shallow copy: the cloned list holds the same Range objects as this
                // instance.
                t.ranges = (ArrayList)ranges.Clone();
                return t;
            }

            /// <summary>
            /// returns true if the specified char is inside any of the ranges, 
            /// </summary>            
            [return: MarshalAs(UnmanagedType.U1)]
            public bool IsValid([MarshalAs(UnmanagedType.U2)] char value)
            {
                int i;
                for (i = 0; i < ranges.Count; i++)
                {
                    IrdDevice.TypeAscii.Range r =
                        ranges[i] as IrdDevice.TypeAscii.Range;
                    // The char is widened to its UTF-16 code unit so it can be compared with the
                    // uint bounds. The first range that matches ends the search.
                    if (r.Contains((uint)value) == true) return true;                    
                }
                // False is also the result when the list of ranges is empty.
                return false;
            }               
        }

        public sealed partial class TypeString : IrdDevice.Type
        {
            public TypeString()
            {
                // The default is a maximum length of one with an empty allowed_ascii string, which
                // keeps allowed_ascii non-null for Clone.
                max_length = 1;
                allowed_ascii = "";
            }

            /// <summary>
            /// Clone method.
            /// </summary>
            public sealed override object Clone()
            {
                IrdDevice.TypeString t = new IrdDevice.TypeString();
                t.id = (string)id.Clone();
                t.max_length = max_length;
                t.allowed_ascii = (string)allowed_ascii.Clone();
                return t;
            }
        }

        public sealed partial class TypeArray : IrdDevice.Type
        {
            /// <summary>
            /// The default array length is one element. The element type is not part of this
            /// class's shown fields, so Clone copies only id and length.
            /// </summary>
            public TypeArray() { length = 1; }

            /// <summary>
            /// Clone method.
            /// </summary>
            public sealed override object Clone()
            {
                IrdDevice.TypeArray t = new IrdDevice.TypeArray();
                t.id = (string)id.Clone();
                t.length = length;                
                return t;
            }
        }
    }
}
