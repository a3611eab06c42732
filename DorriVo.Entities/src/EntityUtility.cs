/*
 * Shared display helpers: reducing a name to one or two initials, picking a consistent fill colour
 * for a name, turning a timestamp into a relative phrase or a culture-formatted date, and building
 * view position and size structs. Initials and colours are cached in static dictionaries keyed by
 * name, each guarded by its own Mutex, so repeat calls for a name return the stored result.
 * GetRequiredDate falls back to ToLocalShortDateTime, which formats with the pattern built by
 * GetCurrentShortDateTimeFormat.
 */
using DorriVo.Entities.Structs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Media;
using struts = DorriVo.Entities.Structs;

namespace DorriVo.Entities
{
    public static class EntityUtility
    {
        /// <summary>
        /// Palette of 40 colours; GetRandomColourForEllipse picks by name hash modulo the length,
        /// so adding or reordering entries changes the colour of every uncached name.
        /// </summary>
        private static string[] _stringColors = {"#DD551B" ,"#5984AA", "#F8961E", "#90BE6D","#F9C74F","#51A58C","#F3722C","#668AF4","#67C3EF","#7762A6","#A65641","#A6A049",
        "#D89E41","#A66274","#6A8C50","#495DA6","#BF745A","#AB6AA1","#80ABBF","#F5CC47","#8A9AF2",
        "#AB4215","#5A6AA6","#2A967A","#6162AB","#B19F82","#59ABA5","#CB76BE","#51A65D",
        "#92B09D","#73694F","#4C66B5","#BD4740","#B5887D","#81A651","#D98B3F","#C65270",
        "#267A61","#E6B637","#375EE6"};
        /// <summary>
        /// Initials cache keyed by the name as it stands after cleaning, guarded by _initialsMutex;
        /// entries are never removed.
        /// </summary>
        private static Dictionary<string, string> _initials = new Dictionary<string, string>();
        /// <summary>
        /// Brush cache per name, guarded by _RandomColourMutex; entries are never removed, so it
        /// grows with each distinct name.
        /// </summary>
        private static Dictionary<string, SolidColorBrush> _fillBrush = new Dictionary<string, SolidColorBrush>();
        /// <summary>
        /// A Mutex is owned by the thread that acquires it, so WaitOne and ReleaseMutex must stay
        /// on the same thread within each call.
        /// </summary>
        private static Mutex _initialsMutex = new Mutex();
        private static Mutex _RandomColourMutex = new Mutex();
       /// <summary>
       /// Returns cached initials on a hit. On a miss, a blank name gives "U", or empty when
       /// fromCustomLayout is true; otherwise every character other than digits, ASCII letters,
       /// spaces and commas is removed and the rest is split on spaces. Example: "Ana María López"
       /// becomes "Ana Mara Lpez", which gives "AM". A null name makes ContainsKey throw, the catch
       /// absorbs it, and the result is empty.
       /// </summary>
       public static string GetInitialsFromName(string name, bool fromCustomLayout = false)
        {
            string initials = string.Empty;
            try
            {
                // Every path through the try, including the early return on a hit, reaches the
                // finally that releases this mutex.
                _initialsMutex.WaitOne();
                if (!_initials.ContainsKey(name))
                {
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        name = Regex.Replace(name, "[^0-9A-Za-z ,]", string.Empty);
                        initials = GetInitialsFromSplit(name.Trim().Split(' '));
                    }
                    else if (!fromCustomLayout)
                    {
                        initials = "U";
                    }


                    // Checked again because cleaning can map a new input onto a key that is
                    // already stored, and Add throws on a duplicate.
                    if (!_initials.ContainsKey(name))
                    {
                        _initials.Add(name, initials);
                    }
                }
                else
                {
                    // Stored values were upper-cased when computed, so returning them directly
                    // gives the same result as the miss path.
                    return _initials[name];
                }
            }
            catch (Exception ex)
            {
                
            }
            finally
            {
                _initialsMutex.ReleaseMutex();
            }

            return initials.ToUpper();
        }

        /// <summary>
        /// With several words, takes the first character of each non-empty word that is not "guest"
        /// in any case and stops at two. Example: ["Guest", "42"] gives "4", and ["guest", "guest"]
        /// gives "G" through GetFinalInitials. With one word it takes that word's first character,
        /// so a lone "guest" yields "G". Empty entries from repeated spaces are skipped.
        /// </summary>
        private static string GetInitialsFromSplit(string[] splitName)
        {
            string initials = string.Empty;

            if (splitName.Length > 1)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                for (int i = 0; i < splitName.Length; i++)
                {
                    if (!string.IsNullOrEmpty(splitName[i]) && splitName[i].ToLower() != "guest")
                    {
                        stringBuilder.Append(splitName[i][0]);
                    }
                    // Checked after each word so at most two characters are kept.
                    if (stringBuilder.Length == 2)
                    {

                        break;
                    }
                }

                initials = GetFinalInitials(stringBuilder.ToString());
            }
            else if (!string.IsNullOrWhiteSpace(splitName?[0]))
            {
                initials = splitName[0][0].ToString();
            }

            return initials.ToUpper();
        }

        /// <summary>
        /// Replaces an empty selection, where every word was skipped, with "G".
        /// </summary>
        private static string GetFinalInitials(string initials)
        {
            if (string.IsNullOrEmpty(initials))
            {
                return "G";
            }
            return initials;
        }
        /// <summary>
        /// Hashes the name to a palette index and caches the brush, so later calls for that name
        /// return the same cached instance; the first call gets a separately built brush of the
        /// same colour. A null or empty name gets the first palette colour, built fresh and not
        /// cached, and any exception gives null.
        /// </summary>
        public static SolidColorBrush GetRandomColourForEllipse(string name)
        {
            SolidColorBrush simpleSolidColorFill = null;

            try
            {
                _RandomColourMutex.WaitOne();

                if (string.IsNullOrEmpty(name))
                {
                    return (SolidColorBrush)new BrushConverter().ConvertFrom(_stringColors[0]);
                }

                if (!_fillBrush.ContainsKey(name))
                {
                    // The uint cast keeps the index non-negative: a hash of -1 becomes 4294967295,
                    // and 4294967295 % 40 picks index 15.
                    var _brushId = (uint)(name.GetHashCode()) % _stringColors.Length;
                    _fillBrush.Add(name, (SolidColorBrush)new BrushConverter().ConvertFrom(_stringColors[_brushId]));
                    return (SolidColorBrush)new BrushConverter().ConvertFrom(_stringColors[_brushId]);
                }
                else
                {
                    return _fillBrush[name];
                }
            }
            catch (Exception ex)
            {
                
            }
            finally
            {
                _RandomColourMutex.ReleaseMutex();
            }

            return simpleSolidColorFill;
        }

        /// <summary>
        /// Subtracts the given time, converted to local, from now and takes the first band that
        /// matches: positive whole seconds under a minute give "just now", 60–119 s "1 minute ago",
        /// then "N minutes ago" up to an hour, "1 hour ago" from one hour to under two, and "N
        /// hours ago" up to a day. Anything else gives the formatted date, including a full day or
        /// more, a zero or future difference, or a sub-second gap. Example: 5,400 s has Hours 1 and
        /// Minutes 30, so the minute checks fail on Hours and the result is "1 hour ago".
        /// </summary>
        public static string GetRequiredDate(DateTime dateTime)
        {
            TimeSpan timeSpan;
            DateTime today = DateTime.Now;
            today = today.ToLocalTime();
            // ToLocalTime treats an Unspecified-kind value as UTC, so such inputs are shifted by
            // the local offset before subtracting.
            timeSpan = today.Subtract(dateTime.ToLocalTime());
            if (IsRangeImmediate(timeSpan))
            {
                return "just now";
            }
            else if (IsRangeWithinMinute(timeSpan))
            {
                return timeSpan.Minutes + " minute ago";
            }
            else if (IsRangeInMinutes(timeSpan))
            {
                return timeSpan.Minutes + " minutes ago";
            }
            else if (timeSpan.Days <= 0 && timeSpan.Hours == 1)
            {
                return timeSpan.Hours + " hour ago";
            }
            else if (IsRangeInHours(timeSpan))
            {
                return timeSpan.Hours + " hours ago";
            }
            else
            {
                return ToLocalShortDateTime(dateTime);
            }
        }
        private static bool IsRangeImmediate(TimeSpan timeSpan)
        {
            if (timeSpan.Days <= 0 && timeSpan.Hours <= 0 && timeSpan.Minutes <= 0 && timeSpan.Seconds > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks only at the Minutes component, so with Days and Hours at zero this matches 60–119
        /// s; it must run before IsRangeInMinutes to get the singular wording.
        /// </summary>
        private static bool IsRangeWithinMinute(TimeSpan timeSpan)
        {
            if (timeSpan.Days <= 0 && timeSpan.Hours <= 0 && timeSpan.Minutes == 1)
            {
                return true;
            }

            return false;
        }

        private static bool IsRangeInMinutes(TimeSpan timeSpan)
        {
            if (timeSpan.Days <= 0 && timeSpan.Hours <= 0 && timeSpan.Minutes > 0)
            {
                return true;
            }

            return false;
        }

        private static bool IsRangeInHours(TimeSpan timeSpan)
        {
            // Hours of a TimeSpan never reaches 24, so the upper bound always holds and Days <= 0
            // is what limits this band.
            if (timeSpan.Days <= 0 && timeSpan.Hours > 0 && timeSpan.Hours < 24)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Formats the current time when the input is null. Cached time-zone data is cleared first
        /// so that a change to the system zone is picked up, and TimeZone.ToLocalTime converts only
        /// values whose kind is not already Local.
        /// </summary>
        public static string ToLocalShortDateTime(DateTime? dateTime)
        {
            TimeZoneInfo.ClearCachedData();
            TimeZone asia = System.TimeZone.CurrentTimeZone;
            DateTime localDateTime = dateTime ?? DateTime.Now;
            return asia.ToLocalTime(localDateTime).ToString(GetCurrentShortDateTimeFormat());
        }

        /// <summary>
        /// Refreshes the current culture's cached data, then joins its short date and short time
        /// patterns with a space, for example "M/d/yyyy h:mm tt" under en-US.
        /// </summary>
        public static string GetCurrentShortDateTimeFormat()
        {
            CultureInfo.CurrentCulture.ClearCachedData();
            System.Globalization.DateTimeFormatInfo dtfi = CultureInfo.CurrentCulture.DateTimeFormat;
            return $"{dtfi.ShortDatePattern} {dtfi.ShortTimePattern}";
        }

        /// <summary>
        /// Wraps a coordinate pair in the ViewPosition struct; negative values pass through
        /// unchanged.
        /// </summary>
        public static struts.ViewPosition GetViewPosition(int x, int y)
        {
            return new ViewPosition
            {
                X = x,
                Y = y
            };
        }

        /// <summary>
        /// Wraps a size in the ViewResolution struct; both arguments are unsigned, so a caller
        /// cannot pass a negative size.
        /// </summary>
        public static struts.ViewResolution GetViewResolution(uint width, uint height)
        {
            return new ViewResolution
            {
                Width = width,
                Height = height
            };
        }
    }
}
