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
