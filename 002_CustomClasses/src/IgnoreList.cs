/*
 * Holds the chat users to ignore, loaded from a service once dependencies are injected and
 * afterwards edited only in memory by Set. Names are stored with a fixed prefix (user "bob"
 * becomes "simplebob"), so ShouldIgnore and Set both convert the user name before comparing.
 * Loading clears the list first; a successful answer then replaces it, and a failure shows the
 * standard error window and leaves it empty.
 */
using System.Collections.Generic;
using Svelto.IoC;
using Svelto.ServiceLayer;

internal sealed class IgnoreList : IInitialize 
{ 
    static readonly string _prefix = "simple";
    const string _chatIgnoreTable = "ChatIgnores";
    List<string>	           _ignoreList = new List<string>();
    [Inject(true)]
    internal IServiceRequestFactory requestFactory { get; private set; }

    public void OnDependenciesInjected()
    {
        StartRead();
    }

    public bool ShouldIgnore(string user)
    {
        string player = UserToPlayer(user);
        foreach (var p in _ignoreList)
        {
            if (p == player)
                return true;
        }

        return false;
    }

    public void Set(string user, bool flag)
    {
        string player = UserToPlayer(user);
        if (flag)
        {
            if (!_ignoreList.Contains(player))
            {
                _ignoreList.Add(player);
            }
        }
        else if (_ignoreList.Contains(player))
        {
            _ignoreList.Remove(player);
        }
    }

    private string UserToPlayer(string user)
    {
        return _prefix + user;
    }

    void StartRead()
    {
        _ignoreList.Clear();

        var request = requestFactory.Create<ILoadChatIgnoresRequest>();
        request.SetAnswer(new ServiceAnswer<List<string>>(LoadChatIgnoresReturn, LoadChatIgnoresFail));
        request.Execute();
    }

    private void LoadChatIgnoresReturn(List<string> ignoreList)
    {
        // This swaps in the returned list object rather than merging, so entries that Set added
        // before the answer arrived are discarded.
        _ignoreList = ignoreList;
    }

    private void LoadChatIgnoresFail(ServiceBehaviour behaviour)
    {
        ErrorWindow.ShowStandardErrorWindow(behaviour);
    }
}
