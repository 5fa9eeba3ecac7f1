
/*
 * Classifies a raw byte tag from a social request payload by the kind of value it carries. Each
 * predicate casts the byte to SocialRequestDataTypes and returns true only for its listed members,
 * so a caller can test the predicates in turn to choose how to read the value. A byte matching no
 * member, such as 4, casts without error and every predicate returns false for it.
 */
namespace CustomClasses
{
    public static class SocialRequestTypeConverter
    {
        /// <summary>
        /// Tag values are not contiguous: 4, 8 to 13 and 19 to 29 have no member.
        /// </summary>
        public enum SocialRequestDataTypes
        {
            String_Username = 1,
            Bool_Online = 2,
            PlatoonOrFriendMemberStatus = 3,
            Friend_Array = 5,
            Int_Tier = 6,
            String_Array = 7,
            String_IdealLobby = 14,
            Bool_HasPremium = 15,
            String_PlatoonId = 16,
            String_PlatoonLeader = 17,
            PlatoonMemberStatus_Array = 18,
            DictionaryStringObject_SocialSettings = 30
        }

        public static bool IsTypeString(byte type)
        {
            // Four tags carry a single string: username, ideal lobby, platoon id and platoon
            // leader; 16 returns true here while 7, the string array tag, returns false.
            switch (((SocialRequestDataTypes)type))
            {
                case SocialRequestDataTypes.String_Username:
                case SocialRequestDataTypes.String_IdealLobby:
                case SocialRequestDataTypes.String_PlatoonId:
                case SocialRequestDataTypes.String_PlatoonLeader:
                    return true;
            }
            return false;
        }
        public static bool IsTypeStringArray(byte type)
        {
            switch (((SocialRequestDataTypes)type))
            {
                case SocialRequestDataTypes.String_Array:
                    return true;
            }
            return false;
        }
        public static bool IsTypePlatoonMemberStatusArray(byte type)
        {
            switch (((SocialRequestDataTypes)type))
            {
                case SocialRequestDataTypes.PlatoonMemberStatus_Array:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Only tags 2 and 15 carry a boolean.
        /// </summary>
        public static bool IsTypeBool(byte type)
        {
            switch (((SocialRequestDataTypes)type))
            {
                case SocialRequestDataTypes.Bool_Online:
                case SocialRequestDataTypes.Bool_HasPremium:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Matches tag 3 only; the method says invite status while the enum member says member
        /// status, but both name the same value.
        /// </summary>
        public static bool IsTypePlatoonOrFriendInviteStatus(byte type)
        {
            switch (((SocialRequestDataTypes)type))
            {
                case SocialRequestDataTypes.PlatoonOrFriendMemberStatus:
                    return true;
            }
            return false;
        }
        public static bool IsTypeFriendArray(byte type)
        {
            switch (((SocialRequestDataTypes)type))
            {
                case SocialRequestDataTypes.Friend_Array:
                    return true;
            }
            return false;
        }
        public static bool IsTypeInt(byte type)
        {
            switch (((SocialRequestDataTypes)type))
            {
                case SocialRequestDataTypes.Int_Tier:
                    return true;
            }
            return false;
        }
        public static bool IsTypeDictionaryStringObject(byte type)
        {
            switch (((SocialRequestDataTypes)type))
            {
                case SocialRequestDataTypes.DictionaryStringObject_SocialSettings:
                    return true;
            }
            return false;
        }
    }
}
