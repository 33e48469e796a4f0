/*
 * Extension methods on VenueUserHubCLI that compare two hubs and copy one into another over the
 * same twelve members. EqualsEx tells whether every listed member matches, and CopyEx overwrites
 * the receiver's members with the argument's. Both methods walk the same member list, so a member
 * added to one should be added to the other to keep them in step.
 */
using GalviRiaCLI;

namespace TalviTra.Commons
{
    public static class ObjectExts
    {
        /// <summary>
        /// 所有字段是否相同
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        internal static bool EqualsEx(this GalviRiaCLI.VenueUserHubCLI s, GalviRiaCLI.VenueUserHubCLI t)
        {
            // Checks stop at the first member that differs, so the order of these tests changes
            // only how soon the method returns, not its result.
            if (s.audioEnable != t.audioEnable)
            {
                return false;
            }

            if (s.enableDrag != t.enableDrag)
            {
                return false;
            }
            if (s.h != t.h)
            {
                return false;
            }
            if (s.isAnchor != t.isAnchor)
            {
                return false;
            }
            if (s.isScreenShare != t.isScreenShare)
            {
                return false;
            }
            if (s.mediaType != t.mediaType)
            {
                return false;
            }
            if (s.nickname != t.nickname)
            {
                return false;
            }
            if (s.sessionId != t.sessionId)
            {
                return false;
            }
            if (s.videoEnable != t.videoEnable)
            {
                return false;
            }
            if (s.w != t.w)
            {
                return false;
            }
            if (s.x != t.x)
            {
                return false;
            }
            if (s.y != t.y)
            {
                return false;
            }
            // Reached only when all twelve members match; any member of the type that is not
            // listed here is ignored by the comparison.
            return true;
        }
        /// <summary>
        /// Copies from t into s, the same twelve members that EqualsEx compares, so after the call
        /// the two hubs agree on every member that EqualsEx checks.
        /// </summary>
        internal static void CopyEx(this GalviRiaCLI.VenueUserHubCLI s, GalviRiaCLI.VenueUserHubCLI t)
        {
            s.audioEnable = t.audioEnable;
            s.enableDrag = t.enableDrag;
            s.h = t.h;
            s.isAnchor = t.isAnchor;
            s.isScreenShare = t.isScreenShare;
            s.mediaType = t.mediaType;
            s.nickname = t.nickname;
            s.sessionId = t.sessionId;
            s.videoEnable = t.videoEnable;
            s.w = t.w;
            s.x = t.x;
            s.y = t.y;
        }




    }
}
