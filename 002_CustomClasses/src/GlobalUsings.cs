// Types the global-namespace scripts use by their short name although they are declared in a namespace those files do not import.
global using HitCubeInfo = ArenaMode.HitCubeInfo;
global using HoverBladeManager = ArenaMode.HoverBladeManager;
global using DataSenderClient = Client.DataSenderClient;
global using DataSenderClientUnity = Client.DataSenderClientUnity;
global using DeadCubeEffectData = Client.DeadCubeEffectData;
global using TeamType = Simulation.TeamType;
