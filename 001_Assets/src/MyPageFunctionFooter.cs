/*
 * Gives the my-page function footer lazy access to three panels: composite, evolution and sell.
 * Each panel lives under a child path of "Tween". On first access, FindParts attaches the matching
 * part component if it is not already there and calls PrepareCache, which fills that part's label
 * and button fields from its own children. Each part's Clear sets its labels to "0" and removes
 * all click handlers from its buttons. When a path does not exist, the property returns null and
 * does not cache that result, so the lookup runs again on the next access.
 */
using UnityEngine;

/// <summary>
/// マイページのファンクションフッター
/// 役割は切り替え時の機能提供
/// </summary>
public class MyPageFunctionFooter : MonoBehaviour
{
    /// <summary>
    /// Cached parts. Each stays null until its property finds the panel.
    /// </summary>
    private CompositeParts _composite;
    private EvolutionParts _evolution;
    private SellParts _sell;

    public CompositeParts Composite
    {
        get
        {
            // A failed lookup leaves the field null, so each later access searches again.
            if (_composite == null)
                _composite = FindParts<CompositeParts>("Tween/Composition");
            return _composite;
        }
    }

    public EvolutionParts Evolution
    {
        get
        {
            if (_evolution == null)
                _evolution = FindParts<EvolutionParts>("Tween/Evolution");
            return _evolution;
        }
    }

    public SellParts Sell
    {
        get
        {
            if (_sell == null)
                _sell = FindParts<SellParts>("Tween/Sell");
            return _sell;
        }
    }

    private T FindParts<T>(string path) where T : FunctionFooterPartsBase
    {
        var obj = transform.FindGameObject(path);
        if (obj == null)
            return null;

        // NGUI's AddMissingComponent reuses a component that is already present. PrepareCache runs
        // right after it, so callers never get a part whose fields are unfilled.
        var comp = obj.AddMissingComponent<T>();
        comp.PrepareCache();
        return comp;
    }

    /// <summary>
    /// Contract for the parts: PrepareCache fills the public fields, and Clear dereferences those
    /// same fields, so Clear is valid only after PrepareCache.
    /// </summary>
    public abstract class FunctionFooterPartsBase : MonoBehaviour
    {
        public abstract void PrepareCache();
        public abstract void Clear();
    }

    public class SellParts : FunctionFooterPartsBase
    {
        public UILabel amountLabel;
        public UILabel countLabel;
        public UIButton sellButton;
        public UIButton resetButton;

        public override void PrepareCache()
        {
            var selfTransform = transform;
            // The paths are relative to the part's own transform, so the same names such as "OK"
            // can appear in several parts without clashing.
            this.countLabel = selfTransform.FindComponent<UILabel>("Pick/Number");
            this.amountLabel = selfTransform.FindComponent<UILabel>("Amount/Number");
            this.sellButton = selfTransform.FindComponent<UIButton>("OK");
            this.resetButton = selfTransform.FindComponent<UIButton>("Reset");
        }

        public override void Clear()
        {
            // Removing the click handlers lets the caller register new ones without stacking them
            // on the ones from an earlier use.
            this.countLabel.text = "0";
            this.amountLabel.text = "0";
            this.sellButton.onClick.Clear();
            this.resetButton.onClick.Clear();
        }
    }

    public class EvolutionParts : FunctionFooterPartsBase
    {
		public UILabel costLabel;
		public UIButton okButton;

        public override void PrepareCache()
        {
            var selfTransform = transform;
			this.costLabel = selfTransform.FindComponent<UILabel>("Cost/Number");
			this.okButton = selfTransform.FindComponent<UIButton>("OkButton");
        }

        public override void Clear()
        {
			this.costLabel.text = "0";
			this.okButton.onClick.Clear();
        }
    }

    public class CompositeParts : FunctionFooterPartsBase
    {
		public UILabel costLabel;
		public UILabel expLabel;
		public UIButton okButton;
		public UIButton resetButton;

        public override void PrepareCache()
        {
            var selfTransform = transform;
			// Composite reads its cost from "Amount/Number", the same child path that SellParts
			// uses for its amount, because each part searches only its own subtree.
			this.costLabel = selfTransform.FindComponent<UILabel>("Amount/Number");
			this.expLabel = selfTransform.FindComponent<UILabel>("Exp/Number");
			this.okButton = selfTransform.FindComponent<UIButton>("OK");
			this.resetButton = selfTransform.FindComponent<UIButton>("Reset");
        }

        public override void Clear()
        {
			this.costLabel.text = "0";
			this.expLabel.text = "0";
			this.okButton.onClick.Clear();
			this.resetButton.onClick.Clear();
        }
    }
}
