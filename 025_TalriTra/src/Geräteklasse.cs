namespace TalriTra
{
    /// <summary>
    /// Device classes: a type number below 1000 maps to the base of its 25-wide block
    /// (FTools.GetGeräteKlasseFromTypNr); the bus classes take their first type number.
    /// </summary>
    public enum Geräteklasse
    {
        EML = 100,
        EMD = 200,
        EMR = 300,
        EMA = 400,
        EPQ = 450,
        EMF = 500,
        EAM = 550,
        EMT = 700,
        EPX = 800,
        EMX = 825,
        PLMASTER = 1000,
        MBUS = 2000,
        MODBUS = 2500,
        MODBUSTCP = 2750,
        EMPQ2100 = 3000,
        EMPQ2200 = 3025,
        EMPQ2500 = 3050,
        EMPQ3000 = 3075,
        EIB = 4000,
        UNDEFINED = 0xFFFF,
    }
}
