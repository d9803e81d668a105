using System;
using System.Runtime.InteropServices;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// class AdcData
    /// diese Klasse enthaelt die Daten eines ADC-Kanal-Puffers
    /// </summary>
    public sealed class AdcData : System.ICloneable
    {
        /// <summary>
        /// Zeitstempel des Beginns des Sample-Fensters
        /// </summary>
        ulong timestampStart;
        /// <summary>
        /// Zeitstempel des Endes des Sample-Fensters
        /// </summary>
        ulong timestampStop;
        /// <summary>
        /// die erfassten Daten der SCL-Leitung
        /// </summary>
        byte[] dataScl;
        /// <summary>
        /// die erfassten Daten der SDA-Leitung
        /// </summary>
        byte[] dataSda;
        /// <summary>
        /// der Wert, mit denen die Samples von der Spitze auf 0xff bzw. 0x00-Level
        /// aufgedatet werden koennen
        /// </summary>
        byte dataMax;
        /// <summary>
        /// Sampling-Rate der Daten in Hz
        /// </summary>
        uint samplingRate;
        /// <summary>
        /// Anzahl der Samples vor dem Trigger
        /// </summary>
        ushort pretrigger;

        /// <summary>
        /// Ctor
        /// </summary>
        public AdcData()
        {
            // Buffers start empty, never null, so Clone can copy them without a null check.
            dataScl = new byte[0];
            dataSda = new byte[0];
        }

        /// <summary>
        /// die Methode soll eine tiefe Kopie des Objekts erzeugen
        /// </summary>
        public object Clone()
        {
            // The new object starts with empty buffers, which are replaced below.
            AdcData result = new AdcData();
            result.timestampStart = timestampStart;
            result.timestampStop = timestampStop;
            // Arrays are cloned so the copy's SCL samples can be changed without touching this
            // object's buffer.
            result.dataScl = (byte[])dataScl.Clone();
            result.dataSda = (byte[])dataSda.Clone();
            result.dataMax = dataMax;
            result.samplingRate = samplingRate;
            result.pretrigger = pretrigger;

            return result;
        }

        /// <summary>
        /// die Methode prueft, ob ein uebergebener Timestamp (Betriebsstunden in Mikrosekunden)
        /// innerhalb der Bounding-Box des ADC-Sample-Fensters liegt
        /// </summary>
        /// <param name="timestamp">der zu pruefende Timestamp in Mikrosekunden</param>
        /// <returns>true, wenn der Timesetamp innerhalb der Bounding-Box liegt; false, sonst</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsTimestamp(ulong timestamp)
        {
            // Both bounds are inclusive: with start 100 and stop 200, timestamps 100 and 200
            // return true, 99 and 201 false. If stop is below start, no timestamp matches.
            if (timestamp >= timestampStart && timestamp <= timestampStop)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Property TimestampStart
        /// </summary>
        public ulong TimestampStart
        {
            get { return timestampStart; }
            // Not checked against TimestampStop; ContainsTimestamp relies on start not exceeding
            // stop.
            set { timestampStart = value; }
        }

        /// <summary>
        /// Property TimestampStop
        /// </summary>
        public ulong TimestampStop
        {
            get { return timestampStop; }
            set { timestampStop = value; }
        }

        /// <summary>
        /// Property DataScl
        /// </summary>
        public byte[] DataScl
        {
            get { return dataScl; }
            // Stores the caller's array itself; later changes by the caller show up here.
            // Assigning null makes Clone throw.
            set { dataScl = value; }
        }

        /// <summary>
        /// Property DataSda
        /// </summary>
        public byte[] DataSda
        {
            get { return dataSda; }
            // Same as DataScl: the array is kept by reference, and null breaks Clone.
            set { dataSda = value; }
        }

        /// <summary>
        /// Property DataMax
        /// </summary>
        public byte DataMax
        {
            get { return dataMax; }
            set { dataMax = value; }
        }

        /// <summary>
        /// Property SamplingRate
        /// </summary>
        public uint SamplingRate
        {
            get { return samplingRate; }
            set { samplingRate = value; }
        }

        /// <summary>
        /// Property Pretrigger
        /// </summary>
        public ushort Pretrigger
        {
            get { return pretrigger; }
            set { pretrigger = value; }
        }
    }
}
