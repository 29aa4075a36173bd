/*
 * Controls Application.targetFrameRate through a saving flag and a High/Low energy mode. Callers
 * pass themselves as owners. SaveEnergy remembers the state each owner found, and WasteEnergy
 * records owners that need full speed. RestituteEnergy puts back the remembered state, or returns
 * to saving once the last waste owner leaves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PerformanceService : SingletonMonoBehaviour<PerformanceService> {
  public enum EnergyMode {
    High = 1,
    Low = 2,
  }

  private bool isSaving;
  private EnergyMode energyMode = EnergyMode.High;
  private HashSet<System.Object> wasteRequires = new HashSet<System.Object>();
  private Dictionary<System.Object, bool> savingRequires = new Dictionary<System.Object, bool>();

  public void SetEnergyMode(bool val) {
    // true selects Low. The frame rate changes only on the next SaveEnergy or WasteEnergy.
    this.energyMode = (val == false ? PerformanceService.EnergyMode.High : PerformanceService.EnergyMode.Low);
  }

  public void SaveEnergy(System.Object owner = null) {
    if (owner != null) {
      // Stores the state from before this call, so RestituteEnergy can restore it later.
      savingRequires[owner] = isSaving;
    }

    if(this.isSaving) {
      return;
    }

    this.isSaving = true;

    // Entering saving mode forgets every pending waste owner.
    this.wasteRequires.Clear();
    Application.targetFrameRate = GetFrameRate();
  }

  public void WasteEnergy(System.Object owner = null) {
    if (owner != null) {
      wasteRequires.Add(owner);
    }

    if (!this.isSaving) {
      return;
    }

    this.isSaving = false;
    Application.targetFrameRate = GetFrameRate();
  }

  public void RestituteEnergy(System.Object owner) {
    var isSaving = false;

    if (savingRequires.TryGetValue(owner, out isSaving)) {
      savingRequires.Remove(owner);
      if (isSaving) {
        SaveEnergy();
      } else {
        WasteEnergy();
      }
      return;
    }

    wasteRequires.Remove(owner);
    if (wasteRequires.Count == 0) {
      SaveEnergy();
    }
  }

  private int GetFrameRate() {
    // High mode gives 30 while saving and 60 otherwise. Low mode gives 20 or 30.
    if (this.isSaving) {
      // 30fps or 20fps
      return (this.energyMode == EnergyMode.High ? 30 : 20);
    } else {
      // 60fps or 30fps
      return (this.energyMode == EnergyMode.High ? 60 : 30);
    }
  }

  private void SetResolution() {
    switch (energyMode) {
      case EnergyMode.High:
        Screen.SetResolution(Screen.width, Screen.height, true);
        break;
      case EnergyMode.Low:
        // Caps the height at 1024 while keeping the aspect ratio: 1536x2048 scales by 0.5 to
        // 768x1024, and smaller screens keep their size. The last argument requests a 15 Hz
        // refresh rate.
        float requiredScale = 1024f / Screen.height;
        if (requiredScale > 1f) {
          requiredScale = 1f;
        }

        int newWidth = (int)(Screen.width * requiredScale);
        int newHeight = (int)(Screen.height * requiredScale);
        Screen.SetResolution(newWidth, newHeight, true, 15);
        break;
      default:
        break;
    }
  }
}
