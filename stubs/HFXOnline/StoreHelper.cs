// Replacement for the maker's HFXOnline.Houston StoreHelper: the end date of store offers that never end.
using System;

namespace HFXOnline.Houston.Services
{
    public static class StoreHelper
    {
        /// <summary>The end date of an offer that has none: the latest date there is.</summary>
        public static readonly DateTime k_defaultEndDate = DateTime.MaxValue;
    }
}
