/*
 * Switches the SpriteStudio materials whose names start with a given prefix to a chroma-pack mask
 * shader, and keeps those materials so a mask value can be driven later. Prepare must run first to
 * set gameObject and ssPartsRoot. PrepareMask then fills materialList, which SetMaskV iterates,
 * and Teardown drops the references.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UniRx;

public class SsWithChromaPackMaskBase
{
    public List <Material> materialList;
    public Script_SpriteStudio_Root ssPartsRoot;
    public GameObject gameObject;

    readonly string CHROMA_PACK_MASK_SHADER_PATH = "Custom/ChromaPack/ChromaPack-PlaneTransparentWithMask";

    public SsWithChromaPackMaskBase()
    {
    }

    public void Prepare(GameObject gameObject, Script_SpriteStudio_Root ssPartsRoot)
    {
        this.gameObject = gameObject;
        this.ssPartsRoot = ssPartsRoot;

        // materialList stays null until PrepareMask runs, so SetMaskV depends on that call order.
        this.materialList = null;
    }

    public void PrepareMask(Texture2D texture, string targetMaterialName)
    {
        var maskShader = Shader.Find(CHROMA_PACK_MASK_SHADER_PATH);
        var maskTexture = Resources.Load<Texture2D>("Common/Sprites/maskAdditive");

        var targetMaterialList = new List<Material>();
        // Matching is by prefix, so a target of "Body" also picks up a material named "Body2".
        foreach (Material material in ssPartsRoot.TableMaterial) {
            if (material.name.StartsWith(targetMaterialName))
            {
                material.shader = maskShader;
                material.mainTexture = texture;
                material.SetTexture("_MaskTex", maskTexture);
                targetMaterialList.Add(material);
            }
        }

        this.materialList = targetMaterialList;
    }

    public void SetTexture(Texture2D texture, string targetMaterialName)
    {
        // Only the main texture changes here; the shader and materialList are left as they are.
        foreach (Material material in ssPartsRoot.TableMaterial) {
            if (material.name.StartsWith(targetMaterialName))
            {
                material.mainTexture = texture;
            }
        }
    }

    protected Script_SpriteStudio_Root FindPartsRoot(string partsName)
    {
        // GetComponentsInChildren includes the object itself, and the first root whose name starts
        // with partsName is returned, or null if none matches.
        Script_SpriteStudio_Root[] spriteRoots = gameObject.GetComponentsInChildren<Script_SpriteStudio_Root>();

        foreach (Script_SpriteStudio_Root spriteRoot in spriteRoots)
        {
            if (spriteRoot.gameObject.name.StartsWith(partsName))
            {
                return spriteRoot;
            }
        }

        return null;
    }

    protected void SetMaskV(float value)
    {
        foreach (var material in this.materialList) {
            material.SetFloat("_MaskV", value);
        }
    }

    public virtual void Teardown()
    {
        // Clearing the list leaves the shader and texture changes on the materials in place.
        if (this.materialList != null) {
            this.materialList.Clear();
        }

        this.ssPartsRoot = null;
        this.gameObject = null;
    }
}
