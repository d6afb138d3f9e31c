/*
 * Stores bookmarks and their heart marks in a SQLite file under the user's roaming application
 * data folder. The constructor builds the path, makes the folder and creates two tables if they
 * are missing. DB_Heart holds the imported bookmarks per browser, and DB_OnlyHeart holds only the
 * marks, matched by browser type and bookmark Id. Because the tables are separate, DB_Heart can be
 * dropped and refilled while the marks survive, and the reads join the two tables again on Id and
 * BrowserType. Each method opens its own connection to the file and disposes it before returning,
 * so calls share no connection.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;

namespace ブックマークのまとめ.Models
{
    public sealed class UseDB
    {
        #region //フィールド及びコンストラクタ
        /// <summary>
        /// データベース関係
        /// </summary>
        readonly string myStoreTarget = String.Empty;    //データベースファイル保存先バス
        /// <summary>
        /// Full path of the database file. Every method except CreateDB and CreateDBOnlyHeart,
        /// which take the path as a parameter, connects through this field.
        /// </summary>
        readonly string myDataSource = String.Empty;     //データベースファイルフルバス

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UseDB()
        {
            //データベーステーブル関係
            myStoreTarget = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BookmarkSearcher";                  //ディレクトリ名
            myDataSource = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BookmarkSearcher\\MyBookmarks.db";   //ファイル名
            // CreateDirectory does nothing when the folder already exists. It must run before any
            // connection opens, because SQLite creates a missing file but not a missing folder.
            _ = Directory.CreateDirectory(myStoreTarget);


            // Both create statements use If Not Exists, so constructing UseDB again leaves
            // existing data untouched.
            CreateDB(myDataSource);     //テーブルの作成
            CreateDBOnlyHeart(myDataSource);
        }
        #endregion

        #region //テーブルの作成

        /// <summary>
        /// テーブルを作成する
        /// </summary>
        /// <param name="myDataSource">データベースファイル名</param>
        public void CreateDB(string myDataSource)
        {
            const string TblName = "DB_Heart";
            using (var myConnection = new SqliteConnection("Data Source=" + myDataSource))
            {
                myConnection.Open();

                using (var myCommand = myConnection.CreateCommand())
                {
                    // DB_Id is the only key. Id is the bookmark's own number and can repeat, so
                    // inserting the same list twice stores each bookmark twice.
                    myCommand.CommandText = "Create Table If Not Exists " + "[" + TblName + "]" +
                                            "(" +
                                            "[BrowserType] Integer Not NUll," +             //グーグルクロムかマイクロステーブルなのか判定する。
                                            "[DB_Id] Integer primary key autoincrement," +  //DB登録ID
                                            "[Id] Integer," +                               //ブックマークID(ハートをつける際に使用する値と同じ値（インデックス値と基本同じ）が入る)
                                            "[Name] Text Not Null," +                       //ブックマーク名
                                            "[Url] Text Not Null," +                        //ブックマークURL
                                            "[Heart] Integer" +                             //ハート
                                            ")";


                    _ = myCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// ハートマークのついたブックマーク取得
        /// </summary>
        /// <param name="BrowserType">ブラウザ種類</param>
        public List<Bookmark> CollectHeart(int BrowserType)
        {
            List<Bookmark> AllData = new();

            using (var myConnection = new SqliteConnection("Data Source=" + myDataSource))
            {
                myConnection.Open();

                using (var myCommand = myConnection.CreateCommand())
                {
                    // The Where condition on DB_OnlyHeart removes every bookmark with no matching
                    // mark row, so the left join yields only the marked bookmarks of the given
                    // browser. Distinct merges the repeats that arise when either table holds the
                    // same Id more than once.
                    myCommand.CommandText = " Select distinct " +
                                            "DB_OnlyHeart.BrowserType, " +
                                            "DB_Heart.Id, " +
                                            "DB_Heart.Name, " +
                                            "DB_Heart.Url, " +
                                            "DB_OnlyHeart.Heart " +
                                            " From DB_Heart " +
                                            "Left Join DB_OnlyHeart " +
                                            " On DB_Heart.Id = DB_OnlyHeart.Id And DB_Heart.BrowserType = DB_OnlyHeart.BrowserType " +
                                            " Where DB_OnlyHeart.Heart = 1 And " +
                                            " DB_OnlyHeart.BrowserType = " + BrowserType.ToString() + ";";

                    var myReader = myCommand.ExecuteReader();
                    Console.WriteLine(myCommand.CommandText);

                    // Column ordinals follow the select list: 0 browser type, 1 Id, 2 Name, 3 Url,
                    // 4 Heart.
                    while (myReader.Read())
                    {
                        //データベースからの読み出し
                        int _BrowserType = myReader.GetInt32(0);    //ブラウザ種類
                        int _id = myReader.GetInt32(1);             //ID
                        string _name = myReader.GetString(2);       //ブックマークの名前
                        string _url = myReader.GetString(3);        //URL
                        int _heart = 0;

                        try
                        {
                            // Every row read here has Heart = 1, as the Where clause requires.
                            _heart = myReader.GetInt32(4);          //ハートから
                        }
                        catch
                        {
                            _heart = 0;

                        }


                        Bookmark _bkdata = new()
                        {
                            BrowserType = _BrowserType,
                            Id = _id,
                            Name = _name,
                            Url = _url,
                            Heart = _heart
                        };
                        AllData.Add(_bkdata);
                    }
                }
                myConnection.Close();
            }
            return AllData;
        }


        /// <summary>
        /// テーブルを作成する
        /// </summary>
        /// <param name="myDataSource">データベースファイル名</param>
        public void CreateDBOnlyHeart(string myDataSource)
        {
            const string TblName = "DB_OnlyHeart";
            using (var myConnection = new SqliteConnection("Data Source=" + myDataSource))
            {
                myConnection.Open();

                using (var myCommand = myConnection.CreateCommand())
                {
                    // No unique constraint ties BrowserType and Id together, so the table can hold
                    // several rows for one bookmark. HeartUnChecked removes all of them at once.
                    myCommand.CommandText = "Create Table If Not Exists " + "[" + TblName + "]" +
                                            "(" +
                                            "[BrowserType] Integer not null," +             //取登録先のブラウザ
                                            "[DB_Id] Integer primary key autoincrement," +  //DB登録ID
                                            "[Id] Integer," +                               //オリジナルBKと同期される
                                            "[Heart] Integer" +
                                            ")";

                    _ = myCommand.ExecuteNonQuery();
                }

            }

        }

        /// <summary>
        /// ブックマークのテーブル(DB_Heart)を削除する
        /// </summary>
        public void DropDB_Heart()
        {
            using var myConnection = new SqliteConnection("Data Source=" + myDataSource);
            myConnection.Open();

            using var myCommand = myConnection.CreateCommand();
            // Only DB_Heart is dropped, so the marks in DB_OnlyHeart remain and attach again to
            // rows reinserted with the same Id and BrowserType. Because the statement lacks If
            // Exists, it raises a SqliteException when the table is already gone. CreateDB must
            // run again before inserts can succeed.
            myCommand.CommandText = "Drop Table DB_Heart;";
            _ = myCommand.ExecuteNonQuery();

        }

        #endregion

        #region//テーブルの読み書き
        #region//読み込み============================================
        /// <summary>
        /// テーブルよりブックマークを読み取る
        /// </summary>
        /// <param name="BrowserType">ブラウザ種類</param>
        /// <param name="bookmarks">ブックマーク</param>
        public List<Bookmark> ブックマークの読み出し(int BrowserType, List<Bookmark> bookmarks)
        {
            List<Bookmark> AllData = new();

            using (var myConnection = new SqliteConnection("Data Source=" + myDataSource))
            {
                myConnection.Open();

                using (var myCommand = myConnection.CreateCommand())
                {
                    // Only the given browser's rows, each with its own browser's mark; a null
                    // Heart (no mark) is read as 0. The bookmarks argument is not used.
                    myCommand.CommandText = "Select DB_Heart.BrowserType,DB_Heart.Id,DB_Heart.Name,DB_Heart.Url,DB_OnlyHeart.Heart " +
                                            "From DB_Heart " +
                                            "Left Join DB_OnlyHeart On DB_Heart.Id = DB_OnlyHeart.Id And DB_Heart.BrowserType = DB_OnlyHeart.BrowserType " +
                                            " Where DB_Heart.BrowserType = " + BrowserType.ToString() + ";";

                    // Each DB_Heart row is returned once for every matching DB_OnlyHeart row, so a
                    // bookmark with two mark rows appears twice.
                    var myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        //データベースからの読み出し
                        int _BrowserType = myReader.GetInt32(0);    //ブラウザ種類
                        int _id = myReader.GetInt32(1);             //ID
                        string _name = myReader.GetString(2);       //ブックマークの名前
                        string _url = myReader.GetString(3);        //URL
                        int _heart = 0;

                        try
                        {
                            // For an unmatched row, GetInt32 throws on the null Heart, and the
                            // empty catch keeps the initial 0.
                            _heart = myReader.GetInt32(4);          //ハートから
                        }
                        catch
                        {

                        }


                        Bookmark _bkdata = new()
                        {
                            BrowserType = _BrowserType,
                            Id = _id,
                            Name = _name,
                            Url = _url,
                            Heart = _heart
                        };
                        AllData.Add(_bkdata);
                    }
                }
                myConnection.Close();
            }
            return AllData;
        }


        #endregion

        #region//書き込み============================================
        /// <summary>
        /// テーブルにブックマークを記録
        /// </summary>
        /// <param name="BrowserType">ブラウザ種類</param>
        /// <param name="bookmarks">ブックマーク</param>
        public void ブックマークのデータベースへの登録(int BrowserType, List<Bookmark> bookmarks)
        {
            using var myConnection = new SqliteConnection("Data Source=" + myDataSource);
            myConnection.Open();
            using var myCommand = myConnection.CreateCommand();

            // One connection and one command serve every item. Only the text and the parameters
            // change from row to row.
            foreach (var item in bookmarks)
            {
                // BrowserType comes from the argument rather than from each item, so the whole
                // list is stored under one browser. Id and Heart are written into the text as
                // numbers. Name and Url go through parameters, so quotes in names and URLs reach
                // the table as they are.
                myCommand.CommandText = "Insert Into DB_Heart(BrowserType,Id,Name,Url,Heart) Values (" +
                                        BrowserType.ToString() + "," + item.Id.ToString() + ",$name,$url," + item.Heart.ToString() + ");";
                // AddWithValue appends to the collection, so without this clear the parameters of
                // earlier items would pile up on the reused command.
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("$name", item.Name);
                // A null Url becomes an empty string, so the Not Null Url column accepts the row.
                myCommand.Parameters.AddWithValue("$url", item.Url ?? string.Empty);

                try
                {
                    // A row that raises an exception on insert is passed over, and the loop goes
                    // on with the next item.
                    _ = myCommand.ExecuteNonQuery();
                }
                catch
                {
                }
            }
            myConnection.Close();
        }
        #endregion
        #endregion

        #region//ハート関係=========================================

        /// <summary>
        /// データベースのテーブル(DB_OnlyHeart)にテーブルセット
        /// </summary>
        /// <param name="id">ブックマークのID</param>
        public void HeartChecked(int BrowserType, int id)
        {
            using var myConnection = new SqliteConnection("Data Source=" + myDataSource);
            myConnection.Open();
            using var myCommand = myConnection.CreateCommand();

            // Replace Into replaces only on a key conflict, and the only key, DB_Id, is left to
            // autoincrement. Each call therefore adds a new row with Heart 1 instead of updating
            // an old one. For example, checking Edge bookmark 5 twice leaves two rows holding
            // BrowserType 1, Id 5, Heart 1.
            myCommand.CommandText = "Replace Into DB_OnlyHeart(BrowserType,Id,Heart) Values(" + BrowserType.ToString() + "," + id.ToString() + ",1);";
            _ = myCommand.ExecuteNonQuery();

            myConnection.Close();
        }

        /// <summary>
        /// データベースのテーブル(DB_OnlyHeart)にテーブルをデリート
        /// </summary>
        /// <param name="id">ブックマークのID</param>
        public void HeartUnChecked(int BrowserType, int id)
        {
            using var myConnection = new SqliteConnection("Data Source=" + myDataSource);
            myConnection.Open();
            using var myCommand = myConnection.CreateCommand();

            // Deletes every row for this browser and Id, so one call clears a mark however many
            // times it was set. When no row matches, nothing changes.
            myCommand.CommandText = "Delete From DB_OnlyHeart Where BrowserType = " + BrowserType.ToString() + " And Id = " + id.ToString() + ";";
            _ = myCommand.ExecuteNonQuery();

            myConnection.Close();
        }


        /// <summary>
        /// ハートの状態をデータベースよりピックアップして、含まれていた場合そのハートの値を返す
        /// </summary>
        /// <param name="id">ブックマークのID</param>
        /// <returns>ハートの値（無ければ0）</returns>
        public int CheckHeart(int BrowserType, int id)
        {
            int heart = 0;
            using (var myConnection = new SqliteConnection("Data Source=" + myDataSource))
            {
                myConnection.Open();

                using (var myCommand = myConnection.CreateCommand())
                {
                    // If several rows match, the loop keeps the Heart of the last one read. With
                    // no match, the initial 0 is returned. HeartChecked writes only 1, so marks
                    // set through this class give 1 or 0.
                    myCommand.CommandText = "Select Heart from DB_OnlyHeart where BrowserType = " + BrowserType.ToString() + " And Id = " + id.ToString() + ";";
                    var myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        heart = myReader.GetInt32(0);
                    }
                }
                myConnection.Close();
            }
            return heart;
        }

        #endregion

    }
}
