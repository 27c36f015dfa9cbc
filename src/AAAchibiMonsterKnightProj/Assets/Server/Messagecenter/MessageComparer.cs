/*
 * Orders message entries for display: type 2200 first, then type 1000 newest first, then the rest
 * by the rules in Compare.
 */
using System.Collections.Generic;

public class MessageComparer : IComparer<Protocol_CloverList_> {

    /// <summary>
    /// A negative result puts a before b. Two 2200 entries compare equal whatever their ts.
    /// Example: types 150 and 50 are not both at least 100, so the higher type, 150, comes first.
    /// </summary>
    public int Compare(Protocol_CloverList_ a, Protocol_CloverList_ b) {
        if (a.type == 2200 || b.type == 2200) {
            if (a.type == b.type) { return 0; }
            if (b.type == 2200) { return 1; }
            else if (a.type == 2200) { return -1; }
            else { return 0; }
        }
        else if (a.type == 1000 || b.type == 1000) {
            if (a.type != 1000 && b.type == 1000) {
                return 1;
            }
            else if (a.type == 1000 && b.type != 1000) {
                return -1;
            }
            else {
                if (a.ts < b.ts) { return 1; }
                else if (a.ts > b.ts) { return -1; }
                else { return 0; }
            }
        }
        else if (a.type >= 100 && b.type >= 100) {
            // When both types are at least 100, only the timestamp counts, with the newest first.
            if (a.ts < b.ts) { return 1; }
            else if (a.ts > b.ts) { return -1; }
            else { return 0; }
        }
        else {
            if (a.type < b.type) { return 1; }
            else if (a.type > b.type) { return -1; }
            else {
                if (a.ts < b.ts) { return 1; }
                else if (a.ts > b.ts) { return -1; }
                else { return 0; }
            }
        }
    }

}
