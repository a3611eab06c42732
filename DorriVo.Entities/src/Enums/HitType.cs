/*
 * Kinds of tracked hit, from page view to timing, numbered from 0.
 */
using System;

namespace DorriVo.Entities.Enums
{
    public enum HitType
    {
        Pageview,
        Screenview,
        Event,
        Transaction,
        Item,
        Social,
        Exception,
        Timing
    }
}
