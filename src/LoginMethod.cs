// The log-in choices of ParseDemoScript, in the order of its dropdown.
public enum LoginMethod { Normal, Anonymous, Facebook, GooglePlayGames, GameCenter, XiaoMi }
