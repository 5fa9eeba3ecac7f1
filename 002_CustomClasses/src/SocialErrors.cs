/// <summary>
/// Fills the social string table: one {title, text} row per SocialStringCode and one reason
/// text per SocialReasonCode, in enum order.
/// </summary>
static class SocialErrors
{
    public static void Init()
    {
        StringTableBase<SocialStringTable>.Instance.Init(new string[,]
        {
            {"Social Error", "Unable to get your friend list"},
            {"Social Error", "Unable to remove friend"},
            {"Social Error", "Unable to invite friend"},
            {"Social Error", "Unable to accept friend"},
            {"Social Error", "Unable to cancel friend invite"},
            {"Social Error", "Unable to decline friend"},
            {"Social Error", "Unable to get your social settings"},
            {"Social Error", "Unable to save your social settings"},
            {"Platoon Error", "Unable to invite to platoon"},
            {"Platoon Error", "Unable to accept platoon invite"},
            {"Platoon Error", "Unable to decline platoon invite"},
            {"Platoon Error", "Unable to leave platoon"},
            {"Platoon Error", "Unable to kick from platoon"},
            {"Platoon Error", "Unable to set platoon tier"},
            {"Platoon Error", "Unable to set platoon lobby"},
            {"Platoon Error", "Unable to set platoon member status"},
            {"Platoon Error", "Unable to get platoon data"},
            {"Platoon Error", "Unable to get platoon invites"},
            {"Chat Error", "Unable to start chat with friend"},
        });

        StringTableBase<SocialStringTable>.Instance.InitReasons(new string[] {
            "",
            "Unexpected error",
            "User does not exist",
            "Already friends",
            "Your friend list is full",
            "Their friend list is full",
            "User is not your friend",
            "Invite already sent",
            "You can't do that to yourself",
            "Database error",
            "User is not online",
            "Friend invite was declined automatically",
            "User accepts platoon invites from friends only",
            "Platoon is full",
            "User is not in a platoon",
            "You are not the platoon leader",
            "There is no invite to accept",
            "Already invited",
            "They are not in a platoon",
            "They are not the platoon leader",
            "Waiting for the invite response",
            "No connection to the social server",
        });
    }
}
