namespace Zentevik.DpmConnectForMinoza
{
    /// <summary>
    /// DPM device models; a value is the control's dpmDeviceType value, and each name has its
    /// TextDpmDeviceType_ resource.
    /// </summary>
    internal enum DpmDeviceType
    {
        D_5610_00,
        D_5610_52,
        DPM_9220,
        DPM_9250,
        DPM_9350_00,
        DPM_9350_52,
        DPM_9360_00,
        DPM_9360_52,
        DPM_9400_00,
        DPM_9400_52,
        DPM_9450_00,
        DPM_9450_52,
        DPM3_9370,
        DPM3_9375_SemiPro,
        DPM3_9380,
        DPM3_9390,
        DPM3_9500,
        DPM3_9520,
        DPM3_955,
        DPM3_9600,
        DPM3_9620,
        DPM4_6000,
        DPM4_7000,
        DPM4_7200,
        DPM4_8000,
        Third_Party_Devices_1 = 25,
        DPM4_8200,
        DPM4_8500,
        DTS_9750,
        DTS_9850_00,
        DTS_9850_52
    }
}
