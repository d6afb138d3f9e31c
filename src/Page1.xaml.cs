/*
 * Reads a browser's bookmark JSON file, chosen by EdgeToggleSwitch, and walks its three root
 * folders recursively, collecting every url entry into a per-browser collection. The entries are
 * sorted by name, stored through UseDB and shown in ResultsListView with heart marks read back
 * from the database by bookmark Id. outputFile and the toggle are shared state that each handler
 * sets before parsing, and BrowserType is set from the toggle before database calls. Search
 * narrows the list to names containing every typed word. Heart buttons flip the stored state and
 * refresh the images.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MahApps.Metro.Controls;
using Newtonsoft.Json.Linq;
using Microsoft.Data.Sqlite;
using ブックマークのまとめ.Models;
using ブックマークのまとめ.Properties;
using ControlzEx.Theming;
using System.Windows.Threading;

using System.Net.NetworkInformation;
using System.Runtime.Remoting.Messaging;






namespace ブックマークのまとめ
{
    /// <summary>
    /// Page1.xaml の相互作用ロジック
    /// </summary>
	public partial class Page1 : System.Windows.Controls.Page
	{
		/// <summary>
		/// The int values are what the database calls receive as BrowserType, so rows already
		/// stored under these values would stop matching if they changed.
		/// </summary>
		private enum EnumBrowserType : int { Chrome = 0, Edge = 1 }

		/// <summary>
		/// Holds every url entry parsed from that browser's file; it is cleared at the start of
		/// each reload and patched in place by HeartButton_Click.
		/// </summary>
		private ObservableCollection<Bookmark> Global_bookmarksChrome = new ObservableCollection<Bookmark>();
		private ObservableCollection<Bookmark> Global_bookmarksEdge = new ObservableCollection<Bookmark>();

		string chromeBookmarkData = string.Empty;
		string edgeBookmarkData = string.Empty;
		/// <summary>
		/// The file 再帰解析 reads; callers point it at outputFileChrome or outputFileEdge before
		/// parsing.
		/// </summary>
		string outputFile = string.Empty;
		readonly string outputFileChrome = string.Empty;
		readonly string outputFileEdge = string.Empty;

		/// <summary>
		/// Set from EdgeToggleSwitch just before database calls, so heart lookups use the browser
		/// on screen.
		/// </summary>
		int BrowserType;
		BitmapImage Red_Heart_Image;
		BitmapImage White_Heart_Image;

		public Page1()
		{
			this.InitializeComponent();
			ThemeManager.Current.ChangeThemeBaseColor(System.Windows.Application.Current, "Light");

			SearchText.Focus();

			// Both paths lead to the Default profile under the user's folder; no other profile is
			// read.
			chromeBookmarkData = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\AppData\Local\Google\Chrome\User Data\Default\Bookmarks";
			edgeBookmarkData = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\AppData\Local\Microsoft\Edge\User Data\Default\Bookmarks";
			if (EdgeToggleSwitch.IsOn) { BrowserType = (int)EnumBrowserType.Edge; }else 
			{
				BrowserType = (int)EnumBrowserType.Chrome;
			}

			// CreateDirectory does nothing when the folder already exists, so repeated starts
			// don't fail here.
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\BookmarkSearcher");

			outputFileChrome = chromeBookmarkData;
			outputFileEdge = edgeBookmarkData;


			// One instance of each image is shared by the HeartImage of every bookmark.
			Red_Heart_Image = new BitmapImage(new Uri(@"../Images/red_heart.png", UriKind.Relative));
			White_Heart_Image = new BitmapImage(new Uri(@"../Images/white_heart.png", UriKind.Relative));

			new UseDB();   // Creates the database folder and tables.
			// Must follow the UseDB setup because ReloadChrome drops and refills DB_Heart; 再帰解析
			// fills Global_bookmarksChrome only while the toggle is off.
			ObservableCollection<Bookmark> loadedBookmarks = ReloadChrome((int)Page1.EnumBrowserType.Chrome);
			ObservableCollection<Bookmark> bookmarksLocal = new ObservableCollection<Bookmark>();
			foreach (Bookmark bookmark in loadedBookmarks)
			{
				bookmarksLocal.Add(bookmark);
			}
			ハートの反映(bookmarksLocal);
		}

		#region ローカルへのブックマークのコピー
		/// <summary>
		/// Each copy has its own try, so a missing or locked file for one browser does not stop the
		/// other, and errors are dropped silently.
		/// </summary>
		private void ブックマークのローカルへのコピー()
		{ //chrome
			try
			{
				File.Copy(chromeBookmarkData, outputFileChrome, overwrite: true);
			}
			catch { }
			//Edge
			try
			{
				File.Copy(edgeBookmarkData, outputFileEdge, overwrite: true);
			}
			catch { }
		}


		#endregion
		/// <summary>
		/// Reloads only the browser the toggle selects. Exceptions inside ReloadChrome and
		/// ReloadEdge are already caught there, so a failed parse shows an empty list.
		/// </summary>
		private void ReloadButton_Click(object sender, RoutedEventArgs e)
		{
			ObservableCollection<Bookmark> bookmarksLocal = new ObservableCollection<Bookmark>();
			ObservableCollection<Bookmark> loadedBookmarks = new ObservableCollection<Bookmark>();
			if (!EdgeToggleSwitch.IsOn)
			{
				try
				{
					loadedBookmarks = ReloadChrome((int)Page1.EnumBrowserType.Chrome);
				}
				catch
				{
				}
			}
			else
			{
				try
				{
					loadedBookmarks = ReloadEdge((int)Page1.EnumBrowserType.Edge);
				}
				catch
				{
				}
			}

			foreach (Bookmark bookmark in loadedBookmarks)
			{
				bookmarksLocal.Add(bookmark);
			}
			ハートの反映(bookmarksLocal);
			// Replaces the collection ハートの反映 just bound, but both hold the same Bookmark objects,
			// so the heart states it set stay visible.
			ResultsListView.ItemsSource = bookmarksLocal;
			if (bookmarksLocal.Count > 0) ResultsListView.ScrollIntoView(bookmarksLocal[0]);
		}

		/// <summary>
		/// Parses outputFile, sorts the result, rewrites the database and returns a fresh
		/// collection. If any step throws, for example int.Parse on a bad id, the catch leaves
		/// resultList empty, the database is not rewritten and an empty collection comes back.
		/// </summary>
		private ObservableCollection<Bookmark> ReloadChrome(int BrowserType)
		{
			List<Bookmark> resultList = new List<Bookmark>();
			ObservableCollection<Bookmark> resultsObservable;

			try
			{
				Global_bookmarksChrome.Clear();
				outputFile = outputFileChrome;
				// Roots are walked in the order bookmark_bar, other, synced; each call rereads and
				// reparses the whole file.
				再帰解析(1);
				再帰解析(2);
				再帰解析(3);


				// Distinct drops entries that Bookmark equality treats as equal; the sort then
				// orders by Name with the culture-aware string.Compare.
				List<Bookmark> sortedBookmarks = Global_bookmarksChrome.Select(b => b).Distinct().ToList();
				sortedBookmarks.Sort((a, b) => string.Compare(a.Name, b.Name));



				foreach (var bookmark in sortedBookmarks)
				{
					// Freshly parsed entries carry Heart 0, so the real state comes later from
					// ハートの反映 reading the database.
					if (bookmark.Heart == 1)
					{
						bookmark.HeartImage = Red_Heart_Image;
					}
					else
					{
						bookmark.HeartImage = White_Heart_Image;
					}
					resultList.Add(bookmark);
				}
				// DB_Heart holds the shown browser's bookmarks once, for ハート一覧 (CollectHeart).
				new UseDB().DropDB_Heart();
				new UseDB().ブックマークのデータベースへの登録(BrowserType, resultList);
			}
			catch
			{

			}

			resultsObservable = new ObservableCollection<Bookmark>();
			foreach (Bookmark resultbookmark in resultList) { resultsObservable.Add(resultbookmark); }
			return resultsObservable;
		}

		/// <summary>
		/// Same steps as ReloadChrome, run on outputFileEdge and Global_bookmarksEdge.
		/// </summary>
		private ObservableCollection<Bookmark> ReloadEdge(int BrowserType)
		{
			List<Bookmark> resultList = new List<Bookmark>();
			ObservableCollection<Bookmark> resultsObservable;

			try
			{
				Global_bookmarksEdge.Clear();
				outputFile = outputFileEdge;
				再帰解析(1);
				再帰解析(2);
				再帰解析(3);


				List<Bookmark> sortedBookmarks = Global_bookmarksEdge.Select(b => b).Distinct().ToList();
				sortedBookmarks.Sort((a, b) => string.Compare(a.Name, b.Name));


				foreach (var bookmark in sortedBookmarks)
				{
					if (bookmark.Heart == 1)
					{
						bookmark.HeartImage = Red_Heart_Image;
					}
					else
					{
						bookmark.HeartImage = White_Heart_Image;
					}
					resultList.Add(bookmark);
				}
				// DB_Heart holds the shown browser's bookmarks once, for ハート一覧 (CollectHeart).
				new UseDB().DropDB_Heart();
				new UseDB().ブックマークのデータベースへの登録(BrowserType, resultList);



			}
			catch
			{

			}

			resultsObservable = new ObservableCollection<Bookmark>();
			foreach (Bookmark resultbookmark in resultList) { resultsObservable.Add(resultbookmark); }
			return resultsObservable;
		}



		/// <summary>
		/// Rebuilds the list from the file on every search, then filters it. Hearts_Click and
		/// EdgeToggleSwitch_Toggled call this with null arguments, which it never reads.
		/// </summary>
		private void SearchButton_Click(object sender, RoutedEventArgs e)
		{

			ObservableCollection<Bookmark> loadedBookmarks = new ObservableCollection<Bookmark>();
			if (!EdgeToggleSwitch.IsOn)
			{
				try
				{
					outputFile = outputFileChrome;
					loadedBookmarks = ReloadChrome((int)Page1.EnumBrowserType.Chrome);
				}
				catch
				{
				}
			}
			else
			{
				try
				{
					outputFile = outputFileEdge;
					loadedBookmarks = ReloadEdge((int)Page1.EnumBrowserType.Edge);
				}
				catch
				{
				}
			}

			//ハート表示
			foreach (var bookmark in loadedBookmarks)
			{
				if (bookmark.Heart == 1)
				{
					bookmark.HeartImage = Red_Heart_Image;
				}
				else
				{
					bookmark.HeartImage = White_Heart_Image;
				}
			}



			// Splits on both ASCII and full-width spaces after lowercasing. "news  home" gives
			// ["news", "", "home"]; the empty word is contained in every name, so it filters
			// nothing.
			string[] 検索データ = SearchText.Text.ToLower().Split(' ', '　');

			ObservableCollection<Bookmark> resultList = new ObservableCollection<Bookmark>();

			// A blank box splits to one empty string, which means show everything without
			// filtering.
			if (検索データ.Length == 1 && 検索データ[0] == "")
			{
				resultList = loadedBookmarks;
			}
			else
			{
				resultList = 検索データ代入(loadedBookmarks, 検索データ);
			}

			ObservableCollection<Bookmark> resultsObservable = new ObservableCollection<Bookmark>();
			foreach (Bookmark resultbookmark in resultList) { resultsObservable.Add(resultbookmark); }
			ResultsListView.ItemsSource = resultsObservable;
			ハートの反映(resultsObservable);
			if (resultsObservable.Count > 0) ResultsListView.ScrollIntoView(resultsObservable[0]);
		}


		/// <summary>
		/// An AND search over names: each word narrows the previous result. With names "Weather
		/// News" and "News Home" and the words ["news", "home"], "news" keeps both and "home" keeps
		/// only "News Home". Only Name is searched, not Url.
		/// </summary>
		private ObservableCollection<Bookmark> 検索データ代入(ObservableCollection<Bookmark> resultList, string[] 検索データ)
		{
			List<Bookmark> searchedBookmarks = new List<Bookmark>();
			List<Bookmark> 引っ掛かり = resultList.ToList();
			foreach (string word in 検索データ)
			{
				引っ掛かり = 引っ掛かり.Where(a => a.Name.ToLower().Contains(word)).ToList();
			}
			foreach (var bookmark in 引っ掛かり)
			{
				if (bookmark.Heart == 1)
				{
					bookmark.HeartImage = Red_Heart_Image;
				}
				else
				{
					bookmark.HeartImage = White_Heart_Image;
				}
				searchedBookmarks.Add(bookmark);
			}

			ObservableCollection<Bookmark> resultsObservable = new ObservableCollection<Bookmark>();
			foreach (Bookmark resultbookmark in searchedBookmarks) { resultsObservable.Add(resultbookmark); }
			return resultsObservable;
		}



		/// <summary>
		/// Selector 1, 2 or 3 picks roots.bookmark_bar, roots.other or roots.synced.
		/// </summary>
		private void 再帰解析(int selecter)
		{
			string jsonData = File.ReadAllText(outputFile);
			JObject jobject = JObject.Parse(jsonData);
			JToken jtoken = null;
			switch (selecter)
			{
				case 1:
					jtoken = jobject["roots"]["bookmark_bar"];
					break;
				case 2:
					jtoken = jobject["roots"]["other"];
					break;
				case 3:
					jtoken = jobject["roots"]["synced"];
					break;
			}
			// The toggle, not outputFile, decides which collection is filled, so callers keep the
			// two in step.
			if (!EdgeToggleSwitch.IsOn) { 検索格納処理Chrome(jtoken); }else
			{
				検索格納処理Edge(jtoken);
			}
		}

		/// <summary>
		/// Depth-first walk. For each child, an entry whose type is "url" becomes a Bookmark, and
		/// then the walk recurses into the child whatever its type. For bar → folder A → url x, A
		/// is skipped as a folder, the walk enters A, and x is added.
		/// </summary>
		private ObservableCollection<Bookmark> 検索格納処理Chrome(JToken jtoken)
		{
			JObject jo = JObject.Parse(jtoken.ToString());

			if (jo["children"] != null)
			{
				int jtokenlength = jo["children"].Count();

				for (int i = 0; i < jtokenlength; i++)
				{
					JToken childToken = jtoken["children"][i];
					JObject childObject = JObject.Parse(childToken.ToString());
					if (jtokenlength == 0) { break; }
					if (childObject["type"].ToString() == "url")
					{
						// Id comes from int.Parse; a non-numeric id throws up to the reload's
						// catch.
						Bookmark oneBookmark = new Bookmark
						{
							Id = int.Parse((childObject["id"]).ToString()),
							Name = (childObject["name"]).ToString(),
							Url = (childObject["url"]).ToString(),
							Heart = 0,
							HeartImage = null
						};

						Global_bookmarksChrome.Add(oneBookmark);

					}
					// Url entries have no children, so the recursive call on them returns at once.
					検索格納処理Chrome(childToken);
				}
			}
			return Global_bookmarksChrome;
		}


		/// <summary>
		/// Twin of 検索格納処理Chrome that fills Global_bookmarksEdge; it returns nothing.
		/// </summary>
		private void 検索格納処理Edge(JToken jtoken)
		{
			JObject jo = JObject.Parse(jtoken.ToString());
			if (jo["children"] != null)
			{
				int jtokenlength = jo["children"].Count();
				for (int i = 0; i < jtokenlength; i++)
				{
					JToken childToken = jtoken["children"][i];
					JObject childObject = JObject.Parse(childToken.ToString());
					if (jtokenlength == 0) { break; }
					if (childObject["type"].ToString() == "url")
					{
						Bookmark oneBookmark = new Bookmark
						{
							Id = int.Parse((childObject["id"]).ToString()),
							Name = (childObject["name"]).ToString(),
							Url = (childObject["url"]).ToString(),
							Heart = 0,
							HeartImage = null
						};

						Global_bookmarksEdge.Add(oneBookmark);

					}
					検索格納処理Edge(childToken);
				}
			}
		}

		/// <summary>
		/// Queries CheckHeart per bookmark Id for the toggled browser and sets Heart and HeartImage
		/// to match, then binds the list. A failed lookup keeps the bookmark with its prior state,
		/// and it is still shown.
		/// </summary>
		private void ハートの反映(ObservableCollection<Bookmark> bookmarksLocal)
		{

			if (!EdgeToggleSwitch.IsOn) { BrowserType = (int)EnumBrowserType.Chrome; }else
			{
				BrowserType = (int)EnumBrowserType.Edge;
			}
			ObservableCollection<Bookmark> resultsObservable = new ObservableCollection<Bookmark>();

			foreach (Bookmark resultbookmark in bookmarksLocal)
			{
				try
				{
					if (new UseDB().CheckHeart(BrowserType, resultbookmark.Id) == 1)
					{
						resultbookmark.Heart = 1;
						resultbookmark.HeartImage = Red_Heart_Image;
					}
					else
					{
						resultbookmark.Heart = 0;
						resultbookmark.HeartImage = White_Heart_Image;


					}
				}
				catch { }
				resultsObservable.Add(resultbookmark);
			}
			ResultsListView.ItemsSource = resultsObservable;

		}

		/// <summary>
		/// Flips the stored heart for the clicked bookmark. It then rereads the state and updates
		/// the matching items both on screen and in the browser's global collection, so later views
		/// agree without a reload.
		/// </summary>
		private void HeartButton_Click(object sender, RoutedEventArgs e)
		{
			if (!EdgeToggleSwitch.IsOn) { BrowserType = (int)EnumBrowserType.Chrome; }else
			{
				BrowserType = (int)EnumBrowserType.Edge;
			}
			if (!EdgeToggleSwitch.IsOn) { outputFile = outputFileChrome; }
			else
			{
				outputFile = outputFileEdge;
			}
			// The button's Tag carries the bookmark Id; hearts are keyed by browser plus Id.
			int id = int.Parse((((Button)sender).Tag).ToString());
			try
			{
				if (new UseDB().CheckHeart(BrowserType, id) == 1)
				{
					new UseDB().HeartUnChecked(BrowserType, id);
				}
				else
				{
					new UseDB().HeartChecked(BrowserType, id);
				}
			}
			catch { }

			//現在のリスト
			var newitems = ResultsListView.ItemsSource as IList<Bookmark>;

			List<Bookmark> updatedBookmarks = new List<Bookmark>();


			// The cast works for both the List set by CollectHeartsButton_Click and the
			// ObservableCollections bound elsewhere.
			foreach (var bookmark in newitems)
			{
				try
				{
					if (bookmark.Id == id)
					{
						if (new UseDB().CheckHeart(BrowserType, id) == 1)
						{
							bookmark.Heart = 1;
							bookmark.HeartImage = Red_Heart_Image;
							updatedBookmarks.Add(bookmark);
						}
						else
						{
							bookmark.Heart = 0;
							bookmark.HeartImage = White_Heart_Image;
							updatedBookmarks.Add(bookmark);
						}
					}
					else
					{
						updatedBookmarks.Add(bookmark);
					}
				}
				catch
				{

				}
			}

			// Updates the cached parse result too, because other code reads these objects later.
			if (!EdgeToggleSwitch.IsOn)
			{
				BrowserType = (int)EnumBrowserType.Chrome;
				foreach (var bookmark in Global_bookmarksChrome)
				{
					try
					{
						if (bookmark.Id == id)
						{
							if (new UseDB().CheckHeart(BrowserType, id) == 1)
							{
								bookmark.Heart = 1;
								bookmark.HeartImage = Red_Heart_Image;
							}
							else
							{
								bookmark.Heart = 0;
								bookmark.HeartImage = White_Heart_Image;
							}
						}


					}
					catch { }
				}
			}
			else
			{
				BrowserType = (int)EnumBrowserType.Edge;
				foreach (var bookmark in Global_bookmarksEdge)
				{
					try
					{
						if (bookmark.Id == id)
						{
							if (new UseDB().CheckHeart(BrowserType, id) == 1)
							{
								bookmark.Heart = 1;
								bookmark.HeartImage = Red_Heart_Image;
							}
							else
							{
								bookmark.Heart = 0;
								bookmark.HeartImage = White_Heart_Image;
							}
						}


					}
					catch { }
				}
			}




		}

		/// <summary>
		/// Opens the selected bookmark by passing its Url to Process.Start; a launch failure is
		/// swallowed.
		/// </summary>
		private void LinkedText_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (ResultsListView.SelectedIndex == -1) return;
			Bookmark selectedBookmark = (Bookmark)ResultsListView.SelectedItem;
			if (selectedBookmark.Url != null)
			{
				try
				{
					Process.Start(selectedBookmark.Url);
				}
				catch
				{

				}
			}
		}

		/// <summary>
		/// Shows the hearted bookmarks the database returns for the current browser. This depends
		/// on DB_Heart holding that browser's entries from the last reload.
		/// </summary>
		private void CollectHeartsButton_Click(object sender, RoutedEventArgs e)
		{
			if (!EdgeToggleSwitch.IsOn) { BrowserType = (int)EnumBrowserType.Chrome; }else
			{
				BrowserType = (int)EnumBrowserType.Edge;
			}
			List<Bookmark> hearts = new List<Bookmark>();
			ObservableCollection<Bookmark> loadedBookmarks = new ObservableCollection<Bookmark>();
			try
			{
				hearts = new UseDB().CollectHeart(BrowserType);
				foreach (var bookmark in hearts)
				{
					loadedBookmarks.Add(bookmark);
				}
			}
			catch { }

			ResultsListView.ItemsSource = hearts;
			// Rebinds to a copy holding the same objects, with heart images refreshed from the
			// database.
			ハートの反映(loadedBookmarks);   /*ハートの現在地反映*/
		}


		/// <summary>
		/// Flips the stored state, then reruns the full search so the list is reparsed and redrawn
		/// with the new heart.
		/// </summary>
		private void Hearts_Click(object sender, RoutedEventArgs e)
		{
			if (EdgeToggleSwitch.IsOn) { BrowserType = (int)EnumBrowserType.Edge; }else
			{
				BrowserType = (int)EnumBrowserType.Chrome;
			}
			int rowid = int.Parse((((Button)sender).Tag).ToString());
			try
			{
				if (new UseDB().CheckHeart(BrowserType, rowid) == 1)
				{
					new UseDB().HeartUnChecked(BrowserType, rowid);
				}
				else
				{
					new UseDB().HeartChecked(BrowserType, rowid);
				}
			}
			catch {}

			SearchButton_Click(null, null);
		}





		/// <summary>
		/// Opens a fixed address through Process.Start; a launch failure is ignored.
		/// </summary>
		private void CaltenexButton_Click(object sender, RoutedEventArgs e)
		{
			string target = "https://goods.example/goodsindex2.html";
			try
			{
				Process.Start(target);
			}
			catch
			{

			}
		}

		/// <summary>
		/// The modal message blocks until dismissed, and then the list reloads for the newly
		/// selected browser using the current search text.
		/// </summary>
		private void EdgeToggleSwitch_Toggled(object sender, RoutedEventArgs e)
		{
			MessageBox.Show("しばらくお待ちください", "ブックマークのまとめ", MessageBoxButton.OK, MessageBoxImage.Information);
			SearchButton_Click(null, null);
		}

		private void ResultsListView_MouseUp(object sender, MouseButtonEventArgs e)
		{
			LinkedText_MouseUp(sender, e);
		}

		/// <summary>
		/// Switches the app-wide theme base between Dark and Light; the constructor starts in
		/// Light.
		/// </summary>
		private void ナイトモードSwitch_Toggled(object sender, RoutedEventArgs e)
		{
			if (ナイトモードSwitch.IsOn)
			{
				ThemeManager.Current.ChangeThemeBaseColor(System.Windows.Application.Current, "Dark");

			}
			else
			{
				ThemeManager.Current.ChangeThemeBaseColor(System.Windows.Application.Current, "Light");
			}
		}
	}


}
