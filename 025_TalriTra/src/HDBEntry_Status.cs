/*
 * Names the status byte values of a history entry, in three ranges plus one fallback value.
 */
namespace TalriTra
{
    /// <summary>
    /// Status byte of a history entry: below 64 the value is good (FTools.HDBEntry_Status_OK),
    /// from 64 on it is an error.
    /// </summary>
    public enum HDBEntry_Status : byte
    {
        /// <summary>
        /// The names of values 1 to 8 double their entry count each step, e.g. 5 names more than
        /// 16; 9 to 13 mark counter skips and manual or automatic changes.
        /// </summary>
        OK_more_than_1_Entries = 1,
        OK_more_than_2_Entries = 2,
        OK_more_than_4_Entries = 3,
        OK_more_than_8_Entries = 4,
        OK_more_than_16_Entries = 5,
        OK_more_than_32_Entries = 6,
        OK_more_than_64_Entries = 7,
        OK_more_than_128_Entries_or_Counter = 8,
        OK_NegCounterSkip_detected = 9,
        OK_PosCounterSkip_detected = 10,
        OK_Value_changed_manually = 11,
        OK_Value_inserted_manually = 12,
        OK_Interpolated_Value_inserted_automatically = 13,

        /// <summary>
        /// Codes 32 to 38 follow the same order as the error codes 64 to 70, each 32 lower, e.g. 37
        /// and 69 both name an invalid float value.
        /// </summary>
        INTERPOLATED_Device_not_reachable = 32,
        INTERPOLATED_Address_does_not_Exist = 33,
        INTERPOLATED_Value_not_yet_available = 34,
        INTERPOLATED_Value_can_not_be_calculated = 35,
        INTERPOLATED_Data_point_does_not_exist = 36,
        INTERPOLATED_Invalid_Float_Value = 37,
        INTERPOLATED_Mbus_CodeF_Invalid = 38,

        ERR_ERR_Device_not_reachable = 64,
        ERR_Address_does_not_Exist = 65,
        ERR_Value_not_yet_available = 66,
        ERR_Value_can_not_be_calculated = 67,
        ERR_Data_point_does_not_exist = 68,
        ERR_Invalid_Float_Value = 69,
        ERR_Mbus_CodeF_Invalid = 70,

        ERR_STATUS_NOT_DEFINED = 255,
    }
}
