/*
 * Holds one type string, passed in through its only constructor.
 */
using System;

namespace DorriVo.Entities.Messages
{
    public class CallingOption
    {
        public string Type { get; set; }
        public CallingOption(string type)
        {
            Type = type;
        }
    }
}
