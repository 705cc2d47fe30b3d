-- The bundled item database (Data.db): item catalogue tables, one per item class, with their columns in the order the factories in src/SQLite.cs read them, and the empty save tables (SceneData, PickUpData, Mapping).
-- Sizes: IconColumn = width, IconRow = height in inventory cells. WearType flags: Head 2, Body 4, LeftHand 8, RightHand 16, Legs 32, QuickSelect 64, ArmorSlot 128. WearState 0 = None. CALIBER 2 = 9x18.

CREATE TABLE AmmoItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	Caliber INTEGER NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL
);

CREATE TABLE WeaponItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	ModelPath TEXT NOT NULL,
	AmmoId INTEGER NOT NULL,
	Caliber INTEGER NOT NULL,
	AmmoCount INTEGER NOT NULL,
	Accuracy REAL NOT NULL,
	Comfort REAL NOT NULL,
	Damage REAL NOT NULL,
	FireRate REAL NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL,
	Count INTEGER NOT NULL,
	CurrentSlot INTEGER NOT NULL
);

CREATE TABLE AntiradinItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	Antiradin REAL NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL,
	CurrentSlot INTEGER NOT NULL
);

CREATE TABLE AquaItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	HealPower TEXT NOT NULL,
	Calories REAL NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL,
	CurrentSlot INTEGER NOT NULL
);

CREATE TABLE ArmorItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	Strength INTEGER NOT NULL,
	Features TEXT NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL
);

CREATE TABLE BatteryItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	Capacity REAL NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL,
	CurrentSlot INTEGER NOT NULL
);

CREATE TABLE DrugItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	HealPower TEXT NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL,
	CurrentSlot INTEGER NOT NULL
);

CREATE TABLE EnergyItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	Energy REAL NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL,
	CurrentSlot INTEGER NOT NULL
);

CREATE TABLE FoodItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	HealPower TEXT NOT NULL,
	Calories REAL NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL,
	CurrentSlot INTEGER NOT NULL
);

CREATE TABLE GarbageItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL
);

-- Column 10 is the worn prefab, column 11 the gadget's features as SpecialItemInfo JSON.
CREATE TABLE SpecialItem (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Name TEXT NOT NULL,
	Description TEXT NOT NULL,
	Weight REAL NOT NULL,
	Price REAL NOT NULL,
	IconColumn INTEGER NOT NULL,
	IconRow INTEGER NOT NULL,
	IconPath TEXT NOT NULL,
	PickUpPath TEXT NOT NULL,
	Count INTEGER NOT NULL,
	PrefabPath TEXT NOT NULL,
	Infos TEXT NOT NULL,
	WearType INTEGER NOT NULL,
	WearState INTEGER NOT NULL
);

-- A box's (ItemHolder's) contents: Item = JSON array of {"Id": row id, "Table": item table}.
CREATE TABLE SceneData (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	BoxId INTEGER NOT NULL,
	Item TEXT NOT NULL
);

-- Items lying in a scene: pose and Item = JSON {"Id": row id, "Table": item table}; Id -1 marks a scene saved empty.
CREATE TABLE PickUpData (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	PositionX REAL NOT NULL,
	PositionY REAL NOT NULL,
	PositionZ REAL NOT NULL,
	RotationX REAL NOT NULL,
	RotationY REAL NOT NULL,
	RotationZ REAL NOT NULL,
	RotationW REAL NOT NULL,
	Item TEXT NOT NULL,
	SceneName TEXT NOT NULL
);

CREATE TABLE Mapping (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	Key TEXT NOT NULL
);

-- Row 1: a box of pistol rounds; row 2: the rounds loaded in the pistol (WeaponItem.AmmoId).
INSERT INTO AmmoItem VALUES (1, 'ammo_9x18', 'ammo_9x18_desc', 0.01, 2, 1, 1, 'Assets/Resources/Items/Icons/Ammo9x18.prefab', 'Assets/Resources/Items/PickUps/Ammo9x18.prefab', 24, 2, 0, 0);
INSERT INTO AmmoItem VALUES (2, 'ammo_9x18', 'ammo_9x18_desc', 0.01, 2, 1, 1, 'Assets/Resources/Items/Icons/Ammo9x18.prefab', 'Assets/Resources/Items/PickUps/Ammo9x18.prefab', 8, 2, 0, 0);

INSERT INTO WeaponItem VALUES (1, 'pistol_pm', 'pistol_pm_desc', 0.73, 300, 2, 1, 'Assets/Resources/Items/Icons/PistolPM.prefab', 'Assets/Resources/Items/PickUps/PistolPM.prefab', 'Assets/Resources/Weapons/PistolPM.prefab', 2, 2, 8, 0.7, 0.8, 25, 0.3, 24, 0, 1, -1);
-- A melee bat: no rounds (caliber NoAmmo), its empty AmmoItem row 3 stands for the AmmoId every weapon row names.
INSERT INTO AmmoItem VALUES (3, 'ammo_none', 'ammo_none_desc', 0, 0, 1, 1, 'Assets/Resources/Items/Icons/NoAmmo.prefab', 'Assets/Resources/Items/PickUps/NoAmmo.prefab', 0, -1, 0, 0);
INSERT INTO WeaponItem VALUES (2, 'melee_bat', 'melee_bat_desc', 1.1, 60, 3, 1, 'Assets/Resources/Items/Icons/Bat.prefab', 'Assets/Resources/Items/PickUps/Bat.prefab', 'Assets/Resources/Weapons/Bat.prefab', 3, -1, 0, 100, 0.9, 30, 0, 24, 0, 1, -1);
-- An assault rifle (automatic fire) with its 30 loaded 5.45x39 rounds (AmmoItem row 4).
INSERT INTO AmmoItem VALUES (4, 'ammo_5x45x39', 'ammo_5x45x39_desc', 0.01, 3, 1, 1, 'Assets/Resources/Items/Icons/Ammo5x45x39.prefab', 'Assets/Resources/Items/PickUps/Ammo5x45x39.prefab', 30, 6, 0, 0);
INSERT INTO WeaponItem VALUES (3, 'rifle_ak', 'rifle_ak_desc', 3.3, 1500, 4, 2, 'Assets/Resources/Items/Icons/AssaultRifle.prefab', 'Assets/Resources/Items/PickUps/AssaultRifle.prefab', 'Assets/Resources/Weapons/AssaultRifle.prefab', 4, 6, 30, 80, 0.6, 20, 6, 24, 0, 1, -1);
-- A bow (caliber Arrows) with one arrow nocked (AmmoItem row 5).
INSERT INTO AmmoItem VALUES (5, 'ammo_arrow', 'ammo_arrow_desc', 0.05, 5, 1, 1, 'Assets/Resources/Items/Icons/Arrow.prefab', 'Assets/Resources/Items/PickUps/Arrow.prefab', 1, 18, 0, 0);
INSERT INTO WeaponItem VALUES (4, 'bow', 'bow_desc', 1.5, 400, 4, 1, 'Assets/Resources/Items/Icons/Bow.prefab', 'Assets/Resources/Items/PickUps/Bow.prefab', 'Assets/Resources/Weapons/Bow.prefab', 5, 18, 1, 60, 0.8, 80, 0, 24, 0, 1, -1);
-- An RPG (caliber 40x105) with one rocket loaded (AmmoItem row 6).
INSERT INTO AmmoItem VALUES (6, 'ammo_rocket', 'ammo_rocket_desc', 2.6, 300, 3, 1, 'Assets/Resources/Items/Icons/Rocket.prefab', 'Assets/Resources/Items/PickUps/Rocket.prefab', 1, 16, 0, 0);
INSERT INTO WeaponItem VALUES (5, 'rpg', 'rpg_desc', 6.3, 3000, 5, 2, 'Assets/Resources/Items/Icons/RPG.prefab', 'Assets/Resources/Items/PickUps/RPG.prefab', 'Assets/Resources/Weapons/RPG.prefab', 6, 16, 1, 70, 0.5, 100, 0, 24, 0, 1, -1);
-- A pump shotgun (caliber 12x70, nine pellets a shot): a box of 10 shells (AmmoItem row 7) and 6 loaded (row 8).
INSERT INTO AmmoItem VALUES (7, 'ammo_12x70', 'ammo_12x70_desc', 0.01, 3, 1, 1, 'Assets/Resources/Items/Icons/Ammo12x70.prefab', 'Assets/Resources/Items/PickUps/Ammo12x70.prefab', 10, 13, 0, 0);
INSERT INTO AmmoItem VALUES (8, 'ammo_12x70', 'ammo_12x70_desc', 0.01, 3, 1, 1, 'Assets/Resources/Items/Icons/Ammo12x70.prefab', 'Assets/Resources/Items/PickUps/Ammo12x70.prefab', 6, 13, 0, 0);
INSERT INTO WeaponItem VALUES (6, 'shotgun', 'shotgun_desc', 3.2, 1200, 4, 2, 'Assets/Resources/Items/Icons/Shotgun.prefab', 'Assets/Resources/Items/PickUps/Shotgun.prefab', 'Assets/Resources/Weapons/Shotgun.prefab', 8, 13, 6, 90, 0.6, 90, 0, 24, 0, 1, -1);
-- A revolver on pistol rounds, six in the cylinder (AmmoItem row 9).
INSERT INTO AmmoItem VALUES (9, 'ammo_9x18', 'ammo_9x18_desc', 0.01, 2, 1, 1, 'Assets/Resources/Items/Icons/Ammo9x18.prefab', 'Assets/Resources/Items/PickUps/Ammo9x18.prefab', 6, 2, 0, 0);
INSERT INTO WeaponItem VALUES (7, 'revolver', 'revolver_desc', 1.0, 500, 4, 2, 'Assets/Resources/Items/Icons/Revolver.prefab', 'Assets/Resources/Items/PickUps/Revolver.prefab', 'Assets/Resources/Weapons/Revolver.prefab', 9, 2, 6, 90, 0.6, 30, 0, 24, 0, 1, -1);
-- A minigun (caliber 5.45x39) with 100 loaded rounds (AmmoItem row 10).
INSERT INTO AmmoItem VALUES (10, 'ammo_5x45x39', 'ammo_5x45x39_desc', 0.01, 3, 1, 1, 'Assets/Resources/Items/Icons/Ammo5x45x39.prefab', 'Assets/Resources/Items/PickUps/Ammo5x45x39.prefab', 100, 6, 0, 0);
INSERT INTO WeaponItem VALUES (8, 'minigun', 'minigun_desc', 14, 6000, 4, 2, 'Assets/Resources/Items/Icons/MiniGun.prefab', 'Assets/Resources/Items/PickUps/MiniGun.prefab', 'Assets/Resources/Weapons/MiniGun.prefab', 10, 6, 100, 70, 0.6, 10, 10, 24, 0, 1, -1);
-- A sniper rifle (caliber 7.62x54) with 5 loaded rounds (AmmoItem row 11).
INSERT INTO AmmoItem VALUES (11, 'ammo_7x62x54', 'ammo_7x62x54_desc', 0.02, 5, 1, 1, 'Assets/Resources/Items/Icons/Ammo7x62x54.prefab', 'Assets/Resources/Items/PickUps/Ammo7x62x54.prefab', 5, 8, 0, 0);
INSERT INTO WeaponItem VALUES (9, 'sniper_rifle', 'sniper_rifle_desc', 4.3, 4000, 4, 2, 'Assets/Resources/Items/Icons/SniperRifle.prefab', 'Assets/Resources/Items/PickUps/SniperRifle.prefab', 'Assets/Resources/Weapons/SniperRifle.prefab', 11, 8, 5, 100, 0.6, 90, 0, 24, 0, 1, -1);
-- A crossbow (caliber Arrows) with one bolt loaded (AmmoItem row 12).
INSERT INTO AmmoItem VALUES (12, 'ammo_arrow', 'ammo_arrow_desc', 0.05, 5, 1, 1, 'Assets/Resources/Items/Icons/Arrow.prefab', 'Assets/Resources/Items/PickUps/Arrow.prefab', 1, 18, 0, 0);
INSERT INTO WeaponItem VALUES (10, 'crossbow', 'crossbow_desc', 3, 900, 4, 2, 'Assets/Resources/Items/Icons/Crossbow.prefab', 'Assets/Resources/Items/PickUps/Crossbow.prefab', 'Assets/Resources/Weapons/Crossbow.prefab', 12, 18, 1, 90, 0.6, 80, 0, 24, 0, 1, -1);
-- A light flamer (caliber Napalm) with a full tank of 100 (AmmoItem row 13).
INSERT INTO AmmoItem VALUES (13, 'ammo_napalm', 'ammo_napalm_desc', 0.01, 1, 1, 1, 'Assets/Resources/Items/Icons/AmmoNapalm.prefab', 'Assets/Resources/Items/PickUps/AmmoNapalm.prefab', 100, 17, 0, 0);
INSERT INTO WeaponItem VALUES (11, 'light_flamer', 'light_flamer_desc', 8, 2500, 4, 2, 'Assets/Resources/Items/Icons/LightFlamer.prefab', 'Assets/Resources/Items/PickUps/LightFlamer.prefab', 'Assets/Resources/Weapons/LightFlamer.prefab', 13, 17, 100, 100, 0.6, 5, 0, 24, 0, 1, -1);

INSERT INTO FoodItem VALUES (1, 'food_bread', 'food_bread_desc', 0.3, 15, 1, 1, 'Assets/Resources/Items/Icons/Bread.prefab', 'Assets/Resources/Items/PickUps/Bread.prefab', 1, 'include:Bread', 300, 64, 0, -1);
INSERT INTO FoodItem VALUES (2, 'food_canned_meat', 'food_canned_meat_desc', 0.4, 30, 1, 1, 'Assets/Resources/Items/Icons/CannedMeat.prefab', 'Assets/Resources/Items/PickUps/CannedMeat.prefab', 1, 'include:CannedMeat', 500, 64, 0, -1);

INSERT INTO AquaItem VALUES (1, 'water_bottle', 'water_bottle_desc', 0.5, 10, 1, 2, 'Assets/Resources/Items/Icons/WaterBottle.prefab', 'Assets/Resources/Items/PickUps/WaterBottle.prefab', 1, 'include:Water', 0, 64, 0, -1);

INSERT INTO DrugItem VALUES (1, 'drug_medkit', 'drug_medkit_desc', 0.2, 80, 1, 1, 'Assets/Resources/Items/Icons/Medkit.prefab', 'Assets/Resources/Items/PickUps/Medkit.prefab', 1, 'include:Medkit', 64, 0, -1);
INSERT INTO DrugItem VALUES (2, 'drug_bandage', 'drug_bandage_desc', 0.05, 20, 1, 1, 'Assets/Resources/Items/Icons/Bandage.prefab', 'Assets/Resources/Items/PickUps/Bandage.prefab', 1, 'include:Bandage', 64, 0, -1);

INSERT INTO AntiradinItem VALUES (1, 'drug_antiradin', 'drug_antiradin_desc', 0.05, 120, 1, 1, 'Assets/Resources/Items/Icons/Antiradin.prefab', 'Assets/Resources/Items/PickUps/Antiradin.prefab', 1, 50, 64, 0, -1);

INSERT INTO EnergyItem VALUES (1, 'drink_energy', 'drink_energy_desc', 0.33, 40, 1, 1, 'Assets/Resources/Items/Icons/EnergyDrink.prefab', 'Assets/Resources/Items/PickUps/EnergyDrink.prefab', 1, 30, 64, 0, -1);

INSERT INTO BatteryItem VALUES (1, 'battery_small', 'battery_small_desc', 0.05, 25, 1, 1, 'Assets/Resources/Items/Icons/Battery.prefab', 'Assets/Resources/Items/PickUps/Battery.prefab', 1, 200, 64, 0, -1);

INSERT INTO ArmorItem VALUES (1, 'armor_jacket', 'armor_jacket_desc', 3.5, 900, 2, 3, 'Assets/Resources/Items/Icons/Jacket.prefab', 'Assets/Resources/Items/PickUps/Jacket.prefab', 1, 20, '[{"Type":3,"Power":10},{"Type":5,"Power":1}]', 4, 0);
INSERT INTO ArmorItem VALUES (2, 'armor_helmet', 'armor_helmet_desc', 1.2, 400, 2, 2, 'Assets/Resources/Items/Icons/Helmet.prefab', 'Assets/Resources/Items/PickUps/Helmet.prefab', 1, 10, '[{"Type":0,"Power":5}]', 2, 0);

INSERT INTO GarbageItem VALUES (1, 'garbage_scrap', 'garbage_scrap_desc', 0.5, 5, 1, 1, 'Assets/Resources/Items/Icons/Scrap.prefab', 'Assets/Resources/Items/PickUps/Scrap.prefab', 1, 0, 0);

INSERT INTO SpecialItem VALUES (1, 'gadget_dosimeter', 'gadget_dosimeter_desc', 0.3, 250, 1, 1, 'Assets/Resources/Items/Icons/Dosimeter.prefab', 'Assets/Resources/Items/PickUps/Dosimeter.prefab', 1, 'Assets/Resources/Gadgets/Dosimeter.prefab', '{"features":[{"featureName":"radiation","featureValue":5.0}]}', 128, 0);
-- Gadgets for the armour slot, each worn as its prefab: a zone detector showing radiation above 2, a flashlight charger, a dose reducer and a healer.
INSERT INTO SpecialItem VALUES (2, 'gadget_detector', 'gadget_detector_desc', 0.4, 300, 1, 1, 'Assets/Resources/Items/Icons/Detector.prefab', 'Assets/Resources/Items/PickUps/Detector.prefab', 1, 'Assets/Resources/Gadgets/Detector.prefab', '{"features":[{"featureName":"radiation","featureValue":2.0}]}', 128, 0);
INSERT INTO SpecialItem VALUES (3, 'gadget_charger', 'gadget_charger_desc', 0.3, 350, 1, 1, 'Assets/Resources/Items/Icons/Charger.prefab', 'Assets/Resources/Items/PickUps/Charger.prefab', 1, 'Assets/Resources/Gadgets/Charger.prefab', '{"features":[{"featureName":"battery","featureValue":2.0}]}', 128, 0);
INSERT INTO SpecialItem VALUES (4, 'gadget_deradiator', 'gadget_deradiator_desc', 0.3, 600, 1, 1, 'Assets/Resources/Items/Icons/Deradiator.prefab', 'Assets/Resources/Items/PickUps/Deradiator.prefab', 1, 'Assets/Resources/Gadgets/Deradiator.prefab', '{"features":[{"featureName":"antiradin","featureValue":1.0}]}', 128, 0);
INSERT INTO SpecialItem VALUES (5, 'gadget_healer', 'gadget_healer_desc', 0.3, 800, 1, 1, 'Assets/Resources/Items/Icons/Healer.prefab', 'Assets/Resources/Items/PickUps/Healer.prefab', 1, 'Assets/Resources/Gadgets/Healer.prefab', '{"features":[{"featureName":"heal","featureValue":1.0}]}', 128, 0);

-- The trader's stock (NPC box 800): a loaf of bread and a medkit.
INSERT INTO SceneData (BoxId, Item) VALUES (800, '[{"Id":1,"Table":"FoodItem"},{"Id":1,"Table":"DrugItem"}]');

-- The second level's default pick-up: a loaf of bread by its entry point.
INSERT INTO PickUpData VALUES (1, 21, 1, 30, 0, 0, 0, 1, '{"Id":1,"Table":"FoodItem"}', 'TestLevel_Location');
