/// <summary>Flag tests on CutsceneStartType, as ElimSourceExtension does for ElimSource.</summary>
public static class CutsceneStartTypeExtension {
	public static bool Has(this CutsceneStartType keys, CutsceneStartType flag) {
		return (keys & flag) != 0;
	}
}
