/*
 * Selection modes: single, multiple, or a whole week, numbered 0 to 2.
 */
using System;

namespace DorriVo.Entities.Enums
{
    public enum SelectionType
    {
        Single, Multiple,
        Week
    }
}
