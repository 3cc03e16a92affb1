/*
 * Tries several game-server query protocols in turn and returns the first non-null answer as
 * key/value pairs. A preferred protocol goes first in the order. On return, preferred holds the
 * protocol that answered, or null if none did, so passing the same variable again tries the last
 * working protocol first.
 */
using System;
using System.Collections.Generic;
using SWAT4Lib.Query;

namespace BririRel
{
    class QueryUtil
    {
        public enum QueryType
        {
            UNREAL = 0, GAMESPY1 = 1, GAMESPY2 = 2, ADMIN_MOD1 = 3
        }

        public static Dictionary<string, string> JoinQuery(string ip, int queryPort, ref QueryType? preferred)
        {
            // With no preference, the order follows the enum values: UNREAL, GAMESPY1, GAMESPY2,
            // ADMIN_MOD1.
            var types = new List<QueryType>((QueryType[])Enum.GetValues(typeof(QueryType)));
            if (preferred != null)
            {
                // Removing before inserting keeps a protocol from being tried twice. With GAMESPY2
                // preferred, the order becomes GAMESPY2, UNREAL, GAMESPY1, ADMIN_MOD1.
                types.Remove((QueryType)preferred);
                types.Insert(0, (QueryType)preferred);
            }
            foreach (QueryType type in types)
            {
                switch (type)
                {
                    case QueryType.UNREAL:
                        // Unreal queries go to queryPort + 1, not to queryPort itself.
                        var info = new Unreal(ip, queryPort + 1, Unreal.Command.INFO).Query();
                        if (info != null)
                        {
                            // Rules are merged into the info answer under keys prefixed with
                            // RULE_. If the rules query fails, the info answer alone is still
                            // returned.
                            var rule = new Unreal(ip, queryPort + 1, Unreal.Command.RULES).Query();
                            if (rule != null)
                            {
                                foreach (var i in rule)
                                    info.Add("RULE_" + i.Key, i.Value);
                            }
                        }
                        if (info != null)
                        {
                            preferred = type;
                            return info;
                        }
                        break;
                    case QueryType.GAMESPY1:
                        var gs1 = new Gamespy1(ip, queryPort).Query();
                        if (gs1 != null)
                        {
                            preferred = type;
                            return gs1;
                        }
                        break;
                    case QueryType.ADMIN_MOD1:
                        var am = new Gamespy1_AMv1(ip, queryPort).Query();
                        if (am != null)
                        {
                            preferred = type;
                            return am;
                        }
                        break;
                    case QueryType.GAMESPY2:
                        var gs2 = new Gamespy2(ip, queryPort).Query();
                        if (gs2 != null)
                        {
                            preferred = type;
                            return gs2;
                        }
                        break;
                }
            }
            preferred = null;
            return null;
        }
    }
}
