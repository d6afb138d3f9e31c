/*
 * Hosts the app: after loading its XAML, the window maximizes, sets its title and places a new
 * Page1 in the Main content control, where all bookmark work happens.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Newtonsoft.Json.Linq;
using Microsoft.Data.Sqlite;
using ブックマークのまとめ.Models;
using ブックマークのまとめ.Properties;

namespace ブックマークのまとめ
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
	public partial class MainWindow : MetroWindow
	{
		public MainWindow()
		{
			this.InitializeComponent();
			this.WindowState = WindowState.Maximized;
			this.Title = "BookmarkSearcher 1.6.0";
			this.Main.Content = new Page1();
		}
	}



}
