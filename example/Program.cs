using System;
using System.Windows;
using Net.PelriNex;
using Net.PelriNex.Barcode;

namespace BarcodeExample
{
    /// <summary>
    /// Opens a window that hosts BarcodeControlWPF showing an EAN13 barcode with its ISBN line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the example.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            BarcodeControlWPF barcode = new BarcodeControlWPF();
            // BarcodeType replaces Data with a sample, so Data is set after it.
            barcode.BarcodeType = Barcodes.BarcodeEnum.EAN13;
            barcode.Data = "978030640615";
            barcode.EANStandards = Barcodes.EANStandardsEnum.ISBN;
            barcode.ExtendedStyle = Barcodes.YesNoEnum.Yes;
            barcode.Margin = new Thickness(20);

            Window window = new Window();
            window.Title = "Barcode example";
            window.Width = 420;
            window.Height = 240;
            window.Content = barcode;
            new Application().Run(window);
        }
    }
}
