/*
 * A serializable record holding only a day number.
 */
using System;

namespace Cores
{
    [Serializable]
    public class DayConfig
    {
        public int day;
    }
}
