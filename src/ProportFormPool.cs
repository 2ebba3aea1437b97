/*
 * Prop ids (keys of DataManager's prop table): 0 shoots three balls, 1 clones every ball.
 */
public enum ProportFormPool
{
    Scattering = 0,
    Clone = 1,
}
