/*
 * Static math helpers: exponent lookup for powers of two, a test for a single run of set bits, a
 * grid-adjacency test for cell segments, level formulas driven by coefficient lists, wrapping of a
 * 24000-unit time value, and counters derived from the local clock. isBitConsecutiveInt calls
 * isPowerTwoIntUnder33554432 and returns its result as a startEndCord. isDivideStep compares two
 * lineCord values, each either a single cell or a straight vertical or horizontal run. The other
 * methods stand alone and keep no state between calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MyMathf
{
    /// <summary>
    /// Returns k when n is exactly 2^k with k from 0 to 25, so 1 gives 0 and 33554432 gives 25;
    /// zero, negatives, non-powers and larger powers all give -1.
    /// </summary>
    public static int isPowerTwoIntUnder33554432(int n)
    {
        switch(n)
        {
            case 1:return 0;

            case 2:return 1;

            case 4:return 2;

            case 8:return 3;

            case 16:return 4;

            case 32:return 5;

            case 64:return 6;

            case 128:return 7;

            case 256:return 8;

            case 512:return 9;
            case 1024:return 10;
            case 2048:return 11;
            case 4096:return 12;
            case 8192:return 13;
            case 16384:return 14;
            case 32768:return 15;
            case 65536:return 16;
            case 131072:return 17;
            case 262144:return 18;
            case 524288:return 19;
            case 1048576:return 20;
            case 2097152:return 21;
            case 4194304:return 22;
            case 8388608:return 23;
            case 16777216:return 24;
            case 33554432:return 25;
            default:return -1;
        }
    }

    /// <summary>
    /// Finds where a single unbroken run of set bits sits in a 32-bit int and reports it as 1-based
    /// positions counted from the most significant bit; input that is not one run gives (0, 0).
    /// </summary>
    public static startEndCord isBitConsecutiveInt(int n)
    {
        int consecutiveEnd = 0, consecutiveStart = 0;
        // Shifts out and counts the trailing zero bits; the n != 0 test keeps zero from looping
        // forever.
        while(n != 0 && n % 2 == 0)
        {
            consecutiveEnd ++;
            n >>= 1;
        }

        // After the shift a run of k ones leaves n = 2^k - 1, so n + 1 is a power of two; split
        // bits (5 = 101 gives 6), n = 0 (gives 1, exponent 0) or a run longer than 25 bits fail
        // the check below.
        consecutiveStart = isPowerTwoIntUnder33554432(n + 1);
        if(consecutiveStart <= 0)
        {
            return new startEndCord(0, 0);
        }
        else
        {
            // Example n = 12 (binary 1100): two trailing zeros, n becomes 3, k = 2, so start = 33
            // - 2 - 2 = 29 and end = 32 - 2 = 30, the positions of bits 3 and 2 counted from the
            // top.
            return new startEndCord((byte)(33 - consecutiveStart - consecutiveEnd), (byte)(32 - consecutiveEnd));
        }

        
    }
    /// <summary>
    /// Returns false when two cell segments touch (share a cell or sit side by side in the same row
    /// or column) and true when they are apart; a segment with x1 == x2 and y1 == y2 is a single
    /// cell.
    /// </summary>
    public static bool isDivideStep(lineCord lc1, lineCord lc2)
    {
        // Two single cells touch only if they are equal or orthogonally adjacent; diagonal
        // neighbours return true.
        if(lc1.x1 == lc1.x2 && lc1.y1 == lc1.y2 && lc2.x1 == lc2.x2 && lc2.y1 == lc2.y2)
        {
            if( 
                (lc1.x1 == lc2.x1 && (lc1.y1 - lc2.y1 == 1 || lc1.y1 - lc2.y1 == - 1 || lc1.y1 - lc2.y1 == 0)) 
                || 
                (lc1.y1 == lc2.y1 && (lc1.x1 - lc2.x1== 1 || lc1.x1 - lc2.x1 == - 1 || lc1.x1 - lc2.x1 == 0))  
            )
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else if(lc1.x1 == lc1.x2 && lc1.y1 == lc1.y2)
        {
            // lc1 is a single cell here; the range checks take lc2.y1 or lc2.x1 as the low end, so
            // lc2 must have ordered endpoints, e.g. cell (3, 6) against column x = 3 from y = 2 to
            // 5 lies in 1..6 and touches.
            if(lc2.x1 == lc2.x2)
            {
                if(lc1.x1 == lc2.x1)
                {
                    if(lc1.y1 >= lc2.y1 - 1 && lc1.y1 <= lc2.y2 + 1)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else if(lc2.y1 == lc2.y2)
            {
                if(lc1.y1 == lc2.y1)
                {
                    if(lc1.x1 >= lc2.x1 - 1 && lc1.x1 <= lc2.x2 + 1)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            
        }
        else if(lc2.x1 == lc2.x2 && lc2.y1 == lc2.y2)
        {
            // Mirror of the case above with the roles of lc1 and lc2 swapped.
            if(lc1.x1 == lc1.x2)
            {
                if(lc1.x1 == lc2.x1)
                {
                    if(lc2.y1 >= lc1.y1 - 1 && lc2.y1 <= lc1.y2 + 1)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else if(lc1.y1 == lc1.y2)
            {
                if(lc1.y1 == lc2.y1)
                {
                    if(lc2.x1 >= lc1.x1 - 1 && lc2.x1 <= lc1.x2 + 1)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
        else
        {
            // Two runs in the same column touch unless a gap of at least one cell separates them:
            // lc1.y2 = 3 against lc2.y1 = 5 is apart, against lc2.y1 = 4 it touches.
            if(lc1.x1 == lc1.x2 && lc2.x1 == lc2.x2)
            {
                if(lc1.x1 == lc2.x1)
                {
                    if(lc1.y2 < lc2.y1 - 1 || lc1.y1 > lc2.y2 + 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else if(lc1.y1 == lc1.y2 && lc2.y1 == lc2.y2)
            {
                if(lc1.y1 == lc2.y1)
                {
                    if(lc1.x2 < lc2.x1 - 1 || lc1.x1 > lc2.x2 + 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Any other pairing, such as one vertical and one horizontal run, returns true
                // without comparing positions.
                return true;
            }
        }
        // Reached only when a single cell is compared with a segment that is neither vertical nor
        // horizontal.
        return false;
    }

    /// <summary>
    /// The number of coefficients picks the formula and every result is floored; counts other than
    /// 1, 2, 3, 4 or 6 give 0.
    /// </summary>
    public static int GetFuncValueByCoefAndLv(List<float> coefs, int lv)
    {
        if(coefs.Count == 4)
        {
            // The level wraps modulo floor(coefs[3]), so a period of 0 throws
            // DivideByZeroException; e.g. coefs [1, 2, 3, 5] with lv 7 gives m = 2 and 4 + 4 + 3 =
            // 11.
            var myLv = lv % Mathf.FloorToInt(coefs[3]);
            return Mathf.FloorToInt(coefs[0] * myLv * myLv + coefs[1] * myLv + coefs[2]);
            
        }
        else if(coefs.Count == 6)
        {
            var myLv = lv % Mathf.FloorToInt(coefs[3]);
            // Same wrapped quadratic, plus a linear term on the unwrapped lv and a second
            // constant.
            return Mathf.FloorToInt(coefs[0] * myLv * myLv + coefs[1] * myLv + coefs[2] + lv * coefs[4] + coefs[5]);
        }
        else if(coefs.Count == 2)
        {
            return Mathf.FloorToInt(coefs[0] + lv * coefs[1]);
        }
        else if(coefs.Count == 3)
        {
            // Power curve a * lv^b + c.
            return Mathf.FloorToInt(coefs[0] * Mathf.Pow(lv, coefs[1]) + coefs[2]);
        }
        else if(coefs.Count == 1)
        {
            return  Mathf.FloorToInt(coefs[0]);
        }
        return 0;

    }
    public static bool IntToBool(int i)
    {
        return i != 0;
    }

    /// <summary>
    /// Wraps a value into the range 0 to 23999 by adding or subtracting 24000 until it fits, e.g.
    /// -1500 becomes 22500 and 50000 becomes 2000; loop count grows with distance from the range.
    /// </summary>
    public static int AdjustTimeInt(int timeX1000)
    {
        int result = timeX1000;
        if(result < 0)
        {
            for(;result < 0;)
            {
                result += 24000;
            }
        }
        else if(result >= 24000)
        {
            for(;result >= 24000;)
            {
                result -= 24000;
            }
        }
        return result;
    }

    /// <summary>
    /// The differences telescope, so the result equals (last - first) / (Count - 1), e.g. [1, 4,
    /// 10] gives 4.5; fewer than two values give 0.
    /// </summary>
    public static float AverageDelta(List<float> f)
    {
        if(f.Count <= 1)
        {
            return 0;
        }
        float delta = 0;
        for(int i = 1;i <= f.Count - 1;i++)
        {
            delta += f[i] - f[i - 1];
        }   
        return delta/(f.Count - 1);
    }

    
    /// <summary>
    /// Counts days from the year 2000 in local time, reserving 366 slots per year, so the value
    /// always grows from one day to the next even though short years leave unused numbers.
    /// </summary>
    public static int StdDay()
    {
        var Today = System.DateTime.Now;
        int DayInYear = Today.DayOfYear;
        return (Today.Year - 2000) * 366 + DayInYear;
    }
    public static int StdSecond()
    {
        var Today = System.DateTime.Now;
        int day = StdDay();
        int hour = Today.Hour;
        int minute = Today.Minute;
        int second = Today.Second;
        // Seconds of the day reach at most 86399, below the 100000 step per day, so values stay
        // ordered in time but are not a true count of seconds.
        return day * 100000 + hour * 3600 + minute * 60 + second;
    }
}


/// <summary>
/// Holds 1-based bit positions from isBitConsecutiveInt; (0, 0) means no single run was found.
/// </summary>
public struct startEndCord
{
    public byte start;
    public byte end;
    public startEndCord(byte a, byte b)
    {
        start = a;
        end = b;
    }
}
public struct lineCord
{
    /// <summary>
    /// Endpoints of a vertical, horizontal or single-cell segment; isDivideStep does not read
    /// winner.
    /// </summary>
    public int x1, y1, x2, y2, winner;
    public lineCord(int _x1, int _y1, int _x2, int _y2, int _winner)
    {
        x1 = _x1;y1 = _y1;x2 = _x2;y2 = _y2;winner = _winner;
    }
}
