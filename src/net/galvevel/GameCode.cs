namespace net.galvevel
{
    /// <summary>
    /// The games of the application. The value indexes DataManager.gameNames, so the order of
    /// that array follows these numbers (the menu casts its scope number to a GameCode).
    /// </summary>
    public enum GameCode
    {
        game400 = 0,
        gameCoeur = 0,              // 400, the hearts trump game
        gameTarneeb = 1,
        gameLeekha = 2,
        gameLeekhaClassic = 2,
        gameLeekhaJD = 3,
        gameLeekhaSpot = 4,
        gameLeekhaPip = 5,
        gameUno = 6,
        gameBaloot = 7,
        gameBella = 8
    }
}
