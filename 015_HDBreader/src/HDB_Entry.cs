/*
 * Holds one record read by HDB_Reader.Read: a value, a packed Id, a UInt32 timestamp and a status
 * byte. The packed Id is split into DS, GR and DP parts with bit masks. TimeStamp converts the
 * stored UInt32 through swtools in both directions. How the status byte is read is left to FTools.
 */
using TalriTra;
using SWTOOLS;
using System;

namespace HDBreader
{
    public class HDB_Entry : CopyableObject
    {
        public double Value { get; set; }
        public UInt32 Id { get; set; }

        private UInt32 timeStamp_sec1980;
        public UInt32 TimeStamp_sec1980
        {
            get
            {
                return timeStamp_sec1980;
            }
            set
            {
                timeStamp_sec1980 = value;
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                return swtools.Time1980ToTime(TimeStamp_sec1980);
            }
            set
            {
                TimeStamp_sec1980 = swtools.TimeToTime1980(value);
            }
        }

        /// <summary>
        /// Id layout taken from the masks: DS in bits 24 to 31, GR in bits 16 to 23, DP in bits 0
        /// to 15; for example Id 0x0203000A gives DSid 2, GRid 3 and DPid 10.
        /// </summary>
        public UInt32 DPid { get { return Id & 0xFFFF; } }
        public UInt32 GRid { get { return (Id >> 16) & 0xFF; } }
        public UInt32 DSid { get { return (Id >> 24) & 0xFF; } }

        public byte Status { get; set; }

        /// <summary>
        /// Derived from the Status byte.
        /// </summary>
        public HDBEntry_Status HDBStatus
        {
            get
            {
                try
                {
                    return FTools.Get_HDBEntryStatus(Status);
                }
                catch (Exception)
                {
                    // If FTools throws on an unknown status byte, the getter returns the raw value
                    // 255 cast to the enum instead of passing the exception on.
                    return (HDBEntry_Status)255;
                }
            }
        }

        public bool IsValid
        {
            get
            {
                return (FTools.HDBEntry_Status_OK(Status));
            }
        }

        public HDB_Entry()
        {
        }

        public HDB_Entry(double Value, UInt32 Id, UInt32 TimeStamp_sec1980, byte Status)
        {
            this.Value = Value;
            this.Id = Id;
            this.TimeStamp_sec1980 = TimeStamp_sec1980;
            this.Status = Status;
        }

        public override string ToString()
        {
            // Produces one fixed-width line: DS and GR padded to three digits, DP to five, the
            // timestamp right-aligned in 20 characters, the value in 15 characters with three
            // decimals, and the status as two lowercase hex digits.
            return (string.Format("DS{0:D3}; GR{1:D3}; DP{2:D5}; {3,20}; {4,15:f3}; {5:x2}",
                DSid,
                GRid,
                DPid,
                TimeStamp,
                Value,
                Status
                ));
        }
    }
}
