/*
 * Purchase, title and license type codes; EPurchaseType's alias names share the values of Rent (1)
 * and Buy (2).
 */
using Framework;

namespace MediaManager
{
    public enum EPurchaseType : int
    {
        Invalid = 0, //无效
        Rent = 1, //租赁
        Buy = 2, //版权
        PURCHASE_RENT = Rent,
        Rental = Rent,
        Purchase = Buy
    };


    public enum TitleType : int
    {
        Any = 0,
        Movie = 1,
        TvShow = 2
    }

    public enum ELicenseType : int
    {
        DRM = 1,
        CSSBurn = 2,
        OrderToken = 3,
        IMVDRM = 4
    }
}
