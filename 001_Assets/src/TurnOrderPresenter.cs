/*
 * Keeps one turn-order nav widget per battle unit, each spawned from a prefab under a root
 * transform. Whenever the turn manager publishes a new turn order, each nav is matched to its
 * unit's turn and the list is sorted by wait time. The first six visible navs then get slot
 * indices and the rest are reset. A separate arrow sprite marks a waiting slot, and teardown
 * removes either all navs or only the monster navs between waves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class TurnOrderPresenter : BattleMonoBehaviour
{
   public static readonly int MAX_VISIBLE_NAVS = 6;

   [SerializeField]
   private Transform navRootTransform;

   [SerializeField]
   private Transform arrowTransform;

   [SerializeField]
   private List<TurnOrderNav> navList = new List<TurnOrderNav>();

   public List<TurnOrderNav> IconList
   {
      get
      {
         return navList;
      }
   }

   public readonly Dictionary<int, Color> PLAYER_LABEL_COLOR_MAP = new Dictionary<int, Color>
    {
      {
         0,
         Color.red
      },

      {
         1,
         Color.blue
      },

      {
         2,
         Color.yellow
      }
   };

   private void Start()
   {
      // AddTo ties the subscription to this component, so it ends when the object is destroyed.
      TurnManager.OnChangeTurnOrderAsObservable()
                 .Subscribe(turns =>
      {
         UpdateTurnOrder(turns);
      })
                 .AddTo(this);
   }

   public TurnOrderNav Spawn(BattleUnit battleUnit)
   {
      GameObject pfTurnOrderNav = Resources.Load<GameObject>("Battle/Prefabs/UI/TurnOrderNav");
      GameObject goTurnOrderNav = NGUITools.AddChild(navRootTransform.gameObject, pfTurnOrderNav);

      TurnOrderNav turnOrderNav = goTurnOrderNav.GetComponent<TurnOrderNav>();
      turnOrderNav.Prepare(battleUnit);

      navList.Add(turnOrderNav);
      return turnOrderNav;
   }

   public void TeardownAll()
   {
      for (int i = 0; i < navList.Count; ++i)
      {
         TurnOrderNav nav = navList[i];
         nav.Teardown();

         Destroy(nav.gameObject);
         navList[i] = null;
      }

      navList.Clear();
   }

   public void TeardownWave()
   {
      for (int i = 0; i < navList.Count; ++i)
      {
         TurnOrderNav nav = navList[i];
         if (nav.unit.IsMonster)
         {
            nav.Teardown();

            Destroy(nav.gameObject);
            // Entries are nulled instead of removed inside the loop so the indices stay valid;
            // RemoveAll then compacts the list in one pass.
            navList[i] = null;
         }
      }

      navList.RemoveAll(nav => nav == null);
   }

   private void HideAll()
   {
      navList.ForEach(nav =>
      {
         nav.gameObject.SetActive(false);
      });
   }

   private void UpdateTurnOrder(IEnumerable<Turn> turns)
   {
      List<TurnOrderNav> sortedNavList = OrderByTurns(turns);

      int lastVisibleNavIndex = 0;
      foreach (TurnOrderNav nav in sortedNavList)
      {
         // Only shown navs use up a slot, so hidden navs leave no gaps; once six are shown, later
         // navs are reset even if visible.
         if (nav.IsVisible && lastVisibleNavIndex < MAX_VISIBLE_NAVS)
         {
            nav.UpdateTurn(lastVisibleNavIndex);

            ++lastVisibleNavIndex;
         }
         else
         {
            nav.Reset();
         }
      }
   }

   public List<TurnOrderNav> OrderByTurns(IEnumerable<Turn> turns)
   {
      foreach (TurnOrderNav nav in navList)
      {
         // A nav whose unit has no matching turn gets the default value from FirstOrDefault.
         nav.turn = turns.FirstOrDefault(turn => turn.SourceUnitId == nav.unit.UniqueId);
      }

      // OrderBy is a stable sort, so navs with equal wait times keep their list order.
      return navList.OrderBy(b => b.WaitTime)
                    .ToList();
   }

   public void ShowWaitNavi(int index)
   {
      // For example, index 9 clamps to slot 5, and the sprite below switches to "WaitIcon2" to
      // mark the overflow.
      int waitIndex = Mathf.Min(index, MAX_VISIBLE_NAVS - 1);

      UISprite spriteArrow = arrowTransform.GetComponent<UISprite>();
      arrowTransform.gameObject.SetActive(true);

      arrowTransform.localPosition = ComputeWaitPosition(waitIndex);
      spriteArrow.spriteName = index < MAX_VISIBLE_NAVS ? "WaitIcon" : "WaitIcon2";
   }

   public void HideWaitNavi()
   {
      arrowTransform.gameObject.SetActive(false);
   }

   private Vector3 ComputeWaitPosition(int index)
   {
      // Slot 0 sits at x=106 and each later slot moves 68 left, so slot 5 lands at 106-340=-234.
      return new Vector3(
        106 - (68 * index),
        -35
      );
   }
}
