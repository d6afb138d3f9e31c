/*
 * Plain holder of four integer properties, with no change notification or checks.
 */
namespace ブックマークのまとめ.Models
{
    public sealed class OnlyHeart
    {
        #region //プロパティ
        public int DB_Type { get; set; }
        public int DB_ID { get; set; }
        public int Id { get; set; }
        public int Heart { get; set; }
        #endregion

    }
}
