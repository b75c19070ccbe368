/*
 * Card account details read from camelCase JSON. Points are decimals, which avoids binary rounding
 * on balances.
 */
using Newtonsoft.Json;
using System;

namespace IPatient.Models.Cards
{
   public class BlueCard
    {
        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }
        [JsonProperty("cardHolder")]
        public string CardHolder { get; set; }
        /// <summary>
        /// ExpiryDate is a non-nullable DateTime, so a JSON null here makes Newtonsoft throw
        /// instead of leaving the value empty.
        /// </summary>
        [JsonProperty("expiryDate")]
        public DateTime ExpiryDate { get; set; }
        [JsonProperty("totalPoints")]
        public decimal TotalPoints { get; set; }
        [JsonProperty("redeemPoints")]
        public decimal RedeemPoints { get; set; }
        [JsonProperty("pointsBalance")]
        public decimal PointsBalance { get; set; }
        [JsonProperty("status")]
        public bool Status { get; set; }
    }
}
