namespace brireRo
{
    /// <summary>
    /// Type of Scan.objSettingIniFile, which nothing reads or writes.
    /// </summary>
    public class EvmeraSettingIniFile
    {
    }
}
