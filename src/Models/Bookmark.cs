/*
 * Holds one bookmark for data binding: browser type, id, name, URL, heart value and a heart image.
 * Each value sits behind a property whose setter stores the new value and raises PropertyChanged
 * only when it differs from the stored one. UseDB builds these objects from the DB_Heart and
 * DB_OnlyHeart tables through the setters, and reads Id, Name, Url and Heart back when inserting
 * rows. UseDB never sets HeartImage.
 */
using Microsoft.Data.Sqlite;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace ブックマークのまとめ.Models
{
    public class Bookmark : INotifyPropertyChanged
    {
        #region //フィールド
        int _Id;                      //プロパティ
        /// <summary>
        /// The public backing fields can be written directly, which changes the value without
        /// raising PropertyChanged, so bound views will not refresh.
        /// </summary>
        public string _Name;                 //プロパティ
        public string _Url;                  //プロパティ
        /// <summary>
        /// Starts at 0, the same value UseDB reads in when a bookmark has no stored mark.
        /// </summary>
        public int _Heart = 0;                 //プロパティ
        int _BrowserType ;         //プロパティ
        public BitmapImage _HeartImage;  //画像イメージ
        #endregion

        #region //プロパティ get/set 設定
        public int BrowserType
        {
            get
            {
                return _BrowserType;
            }
            set
            {
                if (_BrowserType != value)
                {
                    _BrowserType = value;
                    // The string passed must match the property name exactly, or bindings
                    // listening for BrowserType will not update.
                    OnPropertyChanged("BrowserType");
                }
            }
        }
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public string Url
        {
            get
            {
                return _Url;
            }
            set
            {
                if (_Url != value)
                {
                    _Url = value;
                    OnPropertyChanged("Url");
                }
            }
        }
        public int Heart
        {
            get
            {
                return _Heart;
            }
            set
            {
                if (_Heart != value)
                {
                    _Heart = value;
                    OnPropertyChanged("Heart");
                }
            }
        }
        public BitmapImage HeartImage
        {
            get
            {
                return _HeartImage;
            }
            set
            {
                // BitmapImage is compared by reference, so assigning a new instance of the same
                // picture still raises the event.
                if (_HeartImage != value)
                {
                    _HeartImage = value;
                    OnPropertyChanged("HeartImage");
                }
            }
        }
        #endregion

        #region//INotifyPropertyChangedの実装
        /// <summary>プロパティ値が変更されたときに発生するイベント</summary>
        /// <remarks>INotifyPropertyChanged の実装</remarks>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>PropertyChangedイベントを発生させる</summary>
        /// <param name="propertyName">プロパティ名</param>
        /// <remarks>INotifyPropertyChanged の実装</remarks>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
