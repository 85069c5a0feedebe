/*
 * Drives the in-mission HUD of the infantry and spaceship scenes through simulated axes, held
 * keys, mouse buttons, touch fingers, taps and drags at fixed screen points. It then checks the
 * camera transform, unit selection, orders, targets, context menu entries, item quantities and
 * time scale. The screen points are where the loaded scenes place particular units, enemies,
 * vehicles or walls, so each fact depends on that layout. A time scale of 0 shows a unit is
 * selected with the game paused, and 1 shows play has resumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
	/// <summary>
	/// Boots before loading the scene, then steps one frame so the scene's objects are running
	/// before any input arrives.
	/// </summary>
	static void Load(string scene)
	{
		Boot();
		Engine.LoadScene(scene);
		Engine.Frame();
	}

	/// <summary>
	/// Returns the base manager, which the ship facts cast to ShipManager for "Falcon".
	/// </summary>
	static BaseManager Unit(string name) { return GameObject.Find(name).GetComponent<BaseManager>(); }
	static Camera Cam { get { return Camera.main; } }
	/// <summary>
	/// Scans ContextButton0 to ContextButton8 and returns "index:label" for each active one. For
	/// example, "6:MoveAll" means slot 6 shows MoveAll, so asserts check both slot and label.
	/// </summary>
	static string[] Menu { get { return Enumerable.Range(0, 9).Where(i => Active("ContextButton" + i)).Select(i => i + ":" + Text("ContextButton" + i)).ToArray(); } }

	[Fact]
	public void Camera_follows_keys_axes_wheel_mouse_and_fingers()
	{
		Load("InfantryMission");
		// One frame of Horizontal axis at 1 moves the camera more than 0.5 along x.
		Input.SetAxis("Horizontal", 1);
		Engine.Frame();
		Input.SetAxis("Horizontal", 0);
		Assert.True(Cam.transform.position.x > 0.5f);

		// Time is paused while W and Q are held, yet the camera still moves forward and turns to
		// yaw 1. Camera control therefore works with time scale 0.
		Time.timeScale = 0;
		Input.SetHeld("W", true);
		Input.SetHeld("Q", true);
		Engine.Frame();
		Input.SetHeld("W", false);
		Input.SetHeld("Q", false);
		Assert.True(Cam.transform.position.z > 0.5f);
		Assert.Equal(1f, Cam.transform.eulerAngles.y);
		Time.timeScale = 1;

		// A wheel value of 0.5 for one frame gives zoomLevel 17.5.
		Input.SetAxis("Mouse ScrollWheel", 0.5f);
		Engine.Frame();
		Input.SetAxis("Mouse ScrollWheel", 0);
		Assert.Equal(17.5f, CameraControlManager.zoomLevel);

		// Holding the right mouse button with Mouse X at 2 turns the yaw from 1 to 7.
		Input.SetHeld("Mouse1", true);
		Input.SetAxis("Mouse X", 2);
		Engine.Frame();
		Input.SetHeld("Mouse1", false);
		Input.SetAxis("Mouse X", 0);
		Engine.Frame();
		Assert.Equal(7f, Cam.transform.eulerAngles.y, 3);

		Vector3 before = Cam.transform.position;
		// Dragging right across empty ground pans the camera left by more than 3 units.
		Program.Drag(300, 600, 400, 600, false);
		Assert.True(Cam.transform.position.x < before.x - 3);

		// The fingers move from 100 px apart to about 200 px apart, and one rises 20 px. That
		// zooms in below 17.5 and changes the yaw. Clearing the fingers plus a frame ends the
		// gesture.
		Input.fingers[0] = new Vector2(400, 600);
		Input.fingers[1] = new Vector2(500, 600);
		Engine.Frame();
		Input.fingers[0] = new Vector2(350, 600);
		Input.fingers[1] = new Vector2(550, 620);
		Engine.Frame(2);
		Input.fingers.Clear();
		Engine.Frame();
		Assert.True(CameraControlManager.zoomLevel < 17.5f);
		Assert.NotEqual(7f, Cam.transform.eulerAngles.y, 3);
	}

	[Fact]
	public void Tapping_selects_and_pauses_and_keys_portraits_and_a_box_build_a_squad()
	{
		Load("InfantryMission");
		// Tapping Crater selects it, pauses time and shows the grenade range and the highlight. A
		// second tap deselects it and resumes.
		Program.Tap(397, 307);
		Assert.True(Unit("Crater").selected);
		Assert.Equal(0, Time.timeScale);
		Assert.True(GameObject.Find("GrenadeRange").GetComponent<LineRenderer>().enabled);
		Assert.True(Active("SelectionHighlight"));
		Program.Tap(397, 307);
		Assert.False(Unit("Crater").selected);
		Assert.Equal(1, Time.timeScale);

		// Number keys add units to the selection, and the matching portrait shows its Selected
		// child.
		Key("1");
		Key("2");
		Assert.True(Unit("Crater").selected && Unit("Mash").selected);
		Assert.True(GameObject.Find("Portrait1").transform.Find("Selected").gameObject.activeSelf);
		Program.Tap(450, 500);
		// ContextButton8 is Close, and closing the ground menu clears the selection.
		Click("ContextButton8");
		Assert.False(Unit("Crater").selected);

		Click("Portrait2");
		Click("Portrait3");
		Assert.True(Unit("Roach").selected && Unit("Thumper").selected);
		// A tap near the corner keeps Roach selected and opens no context menu.
		Program.Tap(40, 40);
		Assert.True(Unit("Roach").selected);
		Assert.False(HUDContextMenu.contextMenuShowing);
		Program.Tap(450, 500);
		Click("ContextButton8");

		// With LeftControl held, the drag acts as a box select. It catches the three units inside
		// the rectangle but not Thumper.
		Input.SetHeld("LeftControl", true);
		Program.Drag(350, 340, 580, 280, false);
		Input.SetHeld("LeftControl", false);
		Assert.Equal(new[] { true, true, true, false }, new[] { "Crater", "Mash", "Roach", "Thumper" }.Select(n => Unit(n).selected));
	}

	[Fact]
	public void Dragging_a_unit_orders_it_to_the_ground_an_enemy_or_a_vehicle()
	{
		Load("InfantryMission");
		// Each drag starts on a unit. Dropping on the ground gives Move with target z near 1.9, on
		// Rebel1 gives AttackRanged, on Buggy sets it as the target, and on the APC gives Mount.
		Program.Drag(397, 307, 512, 420, false);
		Assert.Equal(UnitOrderTypes.Move, Unit("Crater").currentOrder);
		Assert.Equal(1.9f, Unit("Crater").targetPosition.z, 1);
		Program.Drag(473, 307, 512, 691, false);
		Assert.Equal(UnitOrderTypes.AttackRanged, Unit("Mash").currentOrder);
		Assert.Equal("Rebel1", Unit("Mash").currentTarget.name);
		Program.Drag(550, 307, 704, 537, false);
		Assert.Equal("Buggy", Unit("Roach").currentTarget.name);
		Program.Drag(627, 307, 512, 537, false);
		Assert.Equal(UnitOrderTypes.Mount, Unit("Thumper").currentOrder);
		Assert.Equal("APC", Unit("Thumper").currentTarget.name);
		// Drag orders leave the game unpaused.
		Assert.Equal(1, Time.timeScale);
	}

	/// A refused drag pans the camera instead; it is put back for the next one.
	static void RefusedDrag(float x, float y)
	{
		Program.Drag(x, y, x + 100, y + 100, false);
		Assert.Equal(1, Time.timeScale);
		Cam.transform.position = new Vector3(0, 50, 0);
	}

	[Fact]
	public void Stunned_dead_empty_turret_and_enemy_units_take_no_drag_orders()
	{
		Load("InfantryMission");
		// The drags start on Rook, Buggy, Sarge, Turret and Rebel2 in turn. The final assert shows
		// each kept the order it already had.
		RefusedDrag(397, 154);
		Assert.Equal("The unit is stunned.", Text("MessageText"));
		RefusedDrag(704, 537);
		Assert.Equal("The vehicle is empty.", Text("MessageText"));
		RefusedDrag(473, 154);
		RefusedDrag(780, 307);
		RefusedDrag(665, 691);
		Assert.Equal(new[] { UnitOrderTypes.Stunned, UnitOrderTypes.Idle, UnitOrderTypes.DEAD, UnitOrderTypes.Idle, UnitOrderTypes.Idle },
			new[] { "Rook", "Buggy", "Sarge", "Turret", "Rebel2" }.Select(n => Unit(n).currentOrder));
	}

	[Fact]
	public void The_ground_menu_offers_the_units_orders_and_its_items()
	{
		Load("InfantryMission");
		Program.Tap(397, 307);
		Program.Tap(450, 500);
		// Crater's ground menu has UseItem in both slots 2 and 4. After OrderSwapWeapons, slot 4
		// drops out.
		Assert.Equal(new[] { "0:Move", "1:Stealth", "2:UseItem", "3:Defend", "4:UseItem", "6:MoveAll", "8:Close" }, Menu);
		Click("ContextButton2");
		Assert.Equal(UnitOrderTypes.UseItem, Unit("Crater").currentOrder);
		// Using the item drops its quantity to 1, one less than the 2 left untouched in the wall
		// fact.
		Assert.Equal(1, Unit("Crater").equippedItems[0].GetComponent<ItemStats>().itemQuantity);

		Engine.Invoke(() => Unit("Crater").SendMessage("OrderSwapWeapons"));
		Program.Tap(397, 307);
		Program.Tap(450, 500);
		Assert.Equal(new[] { "0:Move", "1:Stealth", "2:UseItem", "3:Defend", "6:MoveAll", "8:Close" }, Menu);
	}

	[Fact]
	public void An_item_aimed_at_a_wall_is_blocked()
	{
		Load("InfantryMission");
		Program.Tap(397, 307);
		// This point is behind a wall, so the item is refused and its quantity stays at 2.
		Program.Tap(282, 461);
		Click("ContextButton2");
		Assert.Equal("A wall is in the way.", Text("MessageText"));
		Assert.Equal(2, Unit("Crater").equippedItems[0].GetComponent<ItemStats>().itemQuantity);
	}

	[Fact]
	public void Holding_on_the_unit_itself_opens_its_menu_and_stats_keep_the_selection()
	{
		Load("InfantryMission");
		// A hold drag of 11 px on the unit itself opens that unit's own menu instead of ordering a
		// move.
		Program.Drag(397, 307, 397, 318, true);
		Assert.Equal(new[] { "1:SwapWeapon", "3:Defend", "5:Stats", "6:Retreat", "8:Close" }, Menu);
		Click("ContextButton5");
		// Stats shows the unit's info while keeping the menu open and time paused. Retreat then
		// resumes play.
		Assert.Equal("Crater Infantry HP 40/40", Text("SelectionInfoText"));
		Assert.True(HUDContextMenu.contextMenuShowing);
		Assert.Equal(0, Time.timeScale);
		Click("ContextButton6");
		Assert.Equal(UnitOrderTypes.Retreat, Unit("Crater").currentOrder);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void An_enemy_menu_offers_attacks_and_a_squad_takes_squad_orders()
	{
		Load("InfantryMission");
		Program.Tap(397, 307);
		Program.Tap(512, 691);
		// An enemy target menu offers ranged, all, melee and incapacitate attacks plus two UseItem
		// slots.
		Assert.Equal(new[] { "0:AttackRanged", "1:AttackAll", "2:UseItem", "3:AttackMelee", "4:UseItem", "5:AttackIncapacitate", "8:Close" }, Menu);
		Click("ContextButton3");
		Assert.Equal(UnitOrderTypes.AttackMelee, Unit("Crater").currentOrder);

		Key("1");
		Key("2");
		Program.Tap(450, 500);
		// With two units selected, the ground menu shrinks to Move, StealthAll and Close.
		// StealthAll orders only the selected pair, so Roach stays Idle.
		Assert.Equal(new[] { "0:Move", "1:StealthAll", "8:Close" }, Menu);
		Click("ContextButton1");
		Assert.Equal(UnitOrderTypes.Stealth, Unit("Crater").currentOrder);
		Assert.Equal(UnitOrderTypes.Stealth, Unit("Mash").currentOrder);
		Assert.Equal(UnitOrderTypes.Idle, Unit("Roach").currentOrder);
	}

	[Fact]
	public void The_ship_fires_its_blaster_after_cooldown_and_missiles_only_without_shields()
	{
		Load("SpaceShipMission");
		ShipManager ship = (ShipManager)Unit("Falcon");
		// A blaster press on the first frame fires nothing. After 60 frames, two presses give one
		// shot, and the charge label drops under 10%.
		Key("FireBlaster");
		Assert.Equal(0, ship.blasterShots);
		Engine.Frame(60);
		Key("FireBlaster");
		Key("FireBlaster");
		Assert.Equal(1, ship.blasterShots);
		Assert.True(int.Parse(Text("Blaster").TrimEnd('%')) < 10);

		Key("FireMissile");
		Key("SwapMissile");
		Key("FireMissile");
		// After fire, swap and fire, the first two missile slots hold 1 each and the third holds
		// 2.
		Assert.Equal(new[] { 1, 1, 2 }, ship.equippedItems.Take(3).Select(i => i.GetComponent<ItemStats>().itemQuantity));

		Program.Tap(512, 384);
		Assert.Equal(new[] { "1:SwapMissiles", "2:Resupply", "3:Shields", "8:Close" }, Menu);
		// Turning shields on sets the shield quantity label to 1 and shows the shields tutorial.
		// Missiles are then refused and slot 1 stays at 1, and the shield level reads 50% after
		// 300 frames.
		Click("ContextButton3");
		Assert.Equal("1", Text("ShieldQuantity"));
		Assert.Equal(Localization.Localize("tSpaceShields"), Text("TutorialText"));
		Key("FireMissile");
		Assert.Equal(Localization.Localize("tNoMissilesShields"), Text("TutorialText"));
		Assert.Equal(1, ship.equippedItems[1].GetComponent<ItemStats>().itemQuantity);
		Engine.Frame(300);
		Assert.Equal("50%", Text("ShieldLevel"));
	}

	[Fact]
	public void Resupply_sends_the_shuttle_or_offers_to_buy_one_and_focus_fire_targets_the_enemy()
	{
		Load("SpaceShipMission");
		ShipManager ship = (ShipManager)Unit("Falcon");
		Program.Tap(512, 384);
		Click("ContextButton2");
		// With no stored resupply, the option offers to buy one for 500 CEP.
		Assert.Equal("500 CEP", Text("SelectionDialogCost"));

		// With one stored resupply, the shuttle starts and uses it up, and Resupply leaves the
		// menu. After 300 frames slot 0 holds 2 again.
		Stats.shipResupplies = 1;
		Key("FireMissile");
		Program.Tap(512, 384);
		Click("ContextButton2");
		Assert.True(LevelManager.resupplyInProgress);
		Assert.Equal(0, Stats.shipResupplies);
		Program.Tap(512, 384);
		Assert.DoesNotContain("2:Resupply", Menu);
		Click("ContextButton8");
		Engine.Frame(300);
		Assert.False(LevelManager.resupplyInProgress);
		Assert.Equal(2, ship.equippedItems[0].GetComponent<ItemStats>().itemQuantity);

		// Tapping the Raider offers only FocusFire, which targets it.
		Program.Tap(512, 675);
		Assert.Equal(new[] { "2:FocusFire", "8:Close" }, Menu);
		Click("ContextButton2");
		Assert.Equal(UnitOrderTypes.FocusFire, ship.currentOrder);
		Assert.Equal("Raider", ship.currentTarget.name);
	}

	[Fact]
	public void Buying_a_resupply_spends_cep_saves_and_its_shuttle_restores_the_shield_count()
	{
		// In the tactical edition, buying after shields are used spends CEP down to 500. It writes
		// that value into the "player" save pref, and the shuttle restores the shield count to 2.
		Environment.SetEnvironmentVariable("TCT_EDITION", "tactical");
		Load("SpaceShipMission");
		Program.Tap(512, 384);
		Click("ContextButton3");
		Program.Tap(512, 384);
		Click("ContextButton2");
		Click("Yes");
		Assert.False(Active("SelectionDialog"));
		Assert.Equal(500, Stats.playerCEP);
		Assert.True(LevelManager.resupplyInProgress);
		Assert.Contains("<playerCEP>500</playerCEP>", PlayerPrefs.GetString("player", ""));
		Click("ContextButton8");
		Engine.Frame(300);
		Assert.False(LevelManager.resupplyInProgress);
		Assert.Equal("2", Text("ShieldQuantity"));
	}

	[Fact]
	public void Without_enough_cep_a_resupply_is_refused_and_no_closes_the_dialog()
	{
		// With the starting 200 CEP, Yes is refused with the not-enough-CEP message and the dialog
		// closes. No closes it too.
		Load("SpaceShipMission");
		Program.Tap(512, 384);
		Click("ContextButton2");
		Click("Yes");
		Assert.Equal(Localization.Localize("notEnoughCEP"), Text("MessageText"));
		Assert.Equal(200, Stats.playerCEP);
		Assert.False(LevelManager.resupplyInProgress);
		Assert.False(Active("SelectionDialog"));
		Click("ContextButton2");
		Click("No");
		Assert.False(Active("SelectionDialog"));
	}

	[Fact]
	public void Escape_opens_the_HUD_options()
	{
		Load("InfantryMission");
		Key("Escape");
		Assert.True(Active("OptionsWindow"));
	}

	[Fact]
	public void A_disabled_control_manager_hears_no_gesture_ends()
	{
		Load("InfantryMission");
		// Disabling the manager must leave every non-public instance field whose name starts with
		// "On" null on all four gesture recognizers. This is checked through reflection.
		UnitControlManager ucm = GameObject.Find("UnitControl").GetComponent<UnitControlManager>();
		ucm.enabled = false;
		foreach (object recognizer in new object[] { ucm.pinchGesture, ucm.rotateGesture, ucm.dragGesture, ucm.tapGesture })
			foreach (FieldInfo f in recognizer.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.Name.StartsWith("On")))
				Assert.Null(f.GetValue(recognizer));
	}
}
