/*
 * Defines the alternative radar module, with its sub-tabs and the Shea Office 2 object. On
 * activation while selected, it turns on the main camera and character controller, mutes the
 * character's audio, and moves the player only if the office was inactive.
 */
using LorriMex;
using System;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "BRIRIRIX", ERAtt.Description, "Alternative Radar Module")]
public class Module_Briririx : RTab {
  #region Variables
  public Module_Briririx_BaseStation BaseStation;
  public Module_Briririx_TR_Registers TR_Registers;
  public Module_Briririx_TrUnits TrUnits;
  public Module_Briririx_TapeMeasure TapeMeasure;
  public Module_Briririx_RangeFinder RangeFinder;
  GameObject SheaOffice;
  #endregion Variables

  #region Properties

  #region Overrides
  public override ERModule ModuleType {
    get { return ERModule.Briririx; }
  }
  #endregion Overrides
  #endregion Properties

  #region Methods

  #region Overrides ActivateGameObjects
  protected override void ActivateGameObjects() {
    // Read before base activation and the lookup, so the check below sees the office's state from
    // before this call.
    bool isSheaActive = SheaOffice != null && SheaOffice.IsActive();
    base.ActivateGameObjects();
    FindGameObject(ref SheaOffice, "Shea Office 2");
    if (IsSelected()) {
      Pkg.mainCamera.Active(true);
      Pkg.characterController.Active(true);
      if(Pkg.characterController != null) {
        Pkg.characterController.GetComponent<AudioSource>().enabled = false;
      }
      // When the office was already active, the player stays put instead of being reset to the
      // fixed spawn position and camera rotation.
      if(!isSheaActive) {
        Pkg.characterController.transform.position = new Vector3(441.9743f, 189.8314f, 1265.505f);
        RPackage.RotateMainCamera(19.5f, 177f, 0f);
      }
    }
  }
  #endregion ActivateGameObjects
  #endregion Methods
}
