/*
 * Records a coupon code and two click flags, both false by default.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class VouchersMetricsModel
    {
        public string couponCode { get; set; }
        public bool clickedVoucher { get; set; }
        public bool clickedCopyCouponCode { get; set; }
    }
}
