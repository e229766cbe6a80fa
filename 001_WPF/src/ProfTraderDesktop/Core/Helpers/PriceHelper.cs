using System;

namespace ProfTraderDesktop.Core.Helpers
{
    public static class PriceHelper
    {
        /// <summary>
        /// The multiple of depth next to price: the one above it when up, else the one below.
        /// </summary>
        public static decimal RoundToDepth(decimal price, decimal depth, bool up)
        {
            decimal steps = price / depth;
            return (up ? Math.Ceiling(steps) : Math.Floor(steps)) * depth;
        }
    }
}
