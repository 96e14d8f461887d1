namespace brireRo
{
    /// <summary>
    /// One top-level entry of the drive-selection list, copied from a quick-scan (Identity 1) or
    /// deep-scan (Identity 2) node. It holds the same members as a deep-scan node.
    /// </summary>
    public class DriveSelectionNodes : DeepScanNodes
    {
    }
}
