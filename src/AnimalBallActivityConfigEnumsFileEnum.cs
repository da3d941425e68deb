/// <summary>
/// Config tables of the animal-ball event.
/// </summary>
public enum AnimalBallActivityConfigEnumsFileEnum
{
    AnimalBallStaticConf,
    AnimalBallLevelConf,
    AnimalBallUserCategoryConf,
    AnimalBallNpcDataConf,
    AnimalBallScoreConf,
    AnimalBallRankAwardConf,
}
