/*
 * Supplies a fixed table of five records, each pairing an _OPID string with a class name, a window
 * name and an integer _Data. GetDetails builds a new list on every call, so a caller can change
 * its copy without affecting other callers. Global.GetBuyUrl scans this list by _OPID and uses the
 * matching window name to build a registry key path.
 */
using System.Collections.Generic;

namespace ClubDownloader
{
    public class CNameandWNameofapp
    {
        public List<_OPID_CName_WName_Data> GetDetails()
        {
            return new List<_OPID_CName_WName_Data>
            {
                new _OPID_CName_WName_Data
                {
                   // _OPID values are matched with string equality, so only the exact text "151"
                   // selects this record.
                   _OPID="151",
                   Class_Name="RVDRS",
                   Window_Name="Evmera Data Recovery Software",
                   _Data=24
                },
                new _OPID_CName_WName_Data
                {
                   _OPID="152",
                   Class_Name="RVVRS",
                   Window_Name="Evmera Video Repair Software",
                   _Data=0
                },
                new _OPID_CName_WName_Data
                {
                   _OPID="153",
                   Class_Name="RVRFO",
                   Window_Name="Evmera Repair for Outlook",
                   _Data=0
                },
                new _OPID_CName_WName_Data
                {
                   _OPID="154",
                   Class_Name="RVTFO",
                   Window_Name="Evmera Transfer for Outlook",
                   _Data=0
                },
                new _OPID_CName_WName_Data
                {
                   _OPID="155",
                   Class_Name="RVCLUB",
                   Window_Name="Evmera Club",
                   _Data=0
                }
             };
        }
    }
    /// <summary>
    /// Plain settable holder for one row of the table above.
    /// </summary>
    public class _OPID_CName_WName_Data
    {
        public string _OPID { get; set; }
        public string Class_Name { get; set; }
        public string Window_Name { get; set; }
        public int _Data { get; set; }

    }
}
