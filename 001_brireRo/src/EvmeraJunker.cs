/*
 * Holds two static EvmeraNODE references, Commontree and DeletedTree, shared program-wide; the
 * constructor is private, and the finalizer resets both to their default value.
 */
using System.Data.SQLite;
using System.IO.IsolatedStorage;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using WpfAnimatedGif;

namespace brireRo
{
    class EvmeraJunker
    {
        public static EvmeraNODE Commontree, DeletedTree;

        private EvmeraJunker()
        {
        }

        ~EvmeraJunker()
        {
            Commontree = default(EvmeraNODE);
            DeletedTree = default(EvmeraNODE);
        }
    }
}
