/*
 * Numbers stored in the BrowserType columns: 0 is Chrome, 1 is Edge.
 */
namespace ブックマークのまとめ.Models;

internal enum BrowserType
{
    Chrome = 0,
    Edge = 1,
}
