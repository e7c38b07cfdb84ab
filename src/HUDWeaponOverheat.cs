/*
 * Each frame, reads the current player weapon's heat and writes the fraction currentHeatTime /
 * overheat_time, along with a fixed color, into the shader parameters of the attached UITexture's
 * draw-call material.
 */
using System;
using UnityEngine;

public class HUDWeaponOverheat : MonoBehaviour
{
    UITexture _texture;

    public Color overheatedColor = Color.red;

    private void Start()
    {
        if (_texture == null)
        {
            _texture = GetComponent<UITexture>();
        }
    }

    private void Update()
    {
        Zenmetor.ContractKiller3.PlayerWeapon weapon = Zenmetor.ContractKiller3.GameplayController.PlayerController.WeaponController.CurrentWeapon;
        // Weapons with zero or negative overheat_time are skipped, which also keeps the division
        // below from using that divisor.
        if (weapon.overheat_time <= 0)
        {
            return;
        }

        try
        {
            // The fraction is not clamped; for example, 3 of 6 seconds gives 0.5.
            float value = weapon.currentHeatTime / weapon.overheat_time;

            _texture.drawCall.dynamicMaterial.SetFloat("_Value", value);
            _texture.drawCall.dynamicMaterial.SetColor("_Color", overheatedColor);
        }
        catch (Exception ex)
        {
            ADebug.LogError("DDD: HUDWeaponOverheat.Update -> " + ex);
        }
    }
}
