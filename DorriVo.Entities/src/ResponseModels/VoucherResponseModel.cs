/*
 * Models a voucher offer and the event message that carries it; VoucherEventResponseModel pairs an
 * event name with its voucher data.
 */
using System;

namespace DorriVo.Entities.ResponseModels
{
    [Serializable]
    public class VoucherResponseModel
    {
        public string couponCode { get; set; }
        public string description { get; set; }
        public string imgUrl { get; set; }
        public string brandName { get; set; }
        public string spUIURL { get; set; }
        public string jpUIURL { get; set; }
        public string expiryDate { get; set; }
        public string tnc { get; set; }
    }

    [Serializable]
    public class VoucherEventResponseModel
    {
        /// <summary>
        /// The @ prefix makes the keyword usable as an identifier, so the property is named event.
        /// </summary>
        public string @event { get; set; }
        public VoucherResponseModel data { get; set; }
    }
}
