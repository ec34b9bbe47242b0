/*
 * A ComboBoxItem that also carries a 64-bit DirID value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JaldaVo.Win32;
using System.Data.SqlTypes;

namespace JaldaVo
{
    public class SelectionBoxItem : ComboBoxItem
    {
        public Int64 DirID { get; set; }
    }
}
