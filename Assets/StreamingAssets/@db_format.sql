-- Template database of the app (stands for the shipped @db_format file). SqliteDatabase runs this text
-- into a new file for both the master database (<tag>game_data) and the local user database
-- (<tag>local_data), see stubs/Plugins/SqliteDatabase.cs and Game.Lib.DatabaseAccessor.
-- Master tables: one per entry of Game.Model.MasterBuilder.MASTER_DATA_TYPES, named as there, one
-- column per public field of the VO's Data type in declaration order, typed as
-- DatabaseAccessor.CreateMasterTable types them (string TEXT, float REAL, everything else INTEGER;
-- a double stored in an INTEGER column keeps its fraction). Strings are read back through
-- WWW.UnEscapeURL, so they hold no '+' or '%'.
-- The local tables (user, shop_progresses, trophies, ...) are not here: LocalDataBuilder creates them.
-- country_masters, language_masters and tips_masters stay empty: MasterProxy reads the countries,
-- texts and tips from the CSV files next to this one (country_masters.csv, localize_masters.csv,
-- tips_masters.csv); a language_masters row would be read by its user-language column only and
-- would blank the texts of a user whose device language differs.
-- "country" in banner, event and advertisement rows is a region: 1 all, 2 Japan, 3 overseas
-- (BannerMasterVO.Country, RankingEventMasterVO.ECountry).
-- Rows: the fewest that let the game run (see the comments per table).


-- code = shop*1000 + type*10 + level; category 1 base, 2 topping, 3 drink, 4 bonus (listed last)
CREATE TABLE foodstuff_masters (code INTEGER, shop_code INTEGER, foodstuff_type INTEGER, level INTEGER, name TEXT, prefab_name TEXT, note TEXT, process_type INTEGER, topping_type INTEGER, add_order INTEGER, cost INTEGER, drag_offset_X INTEGER, drag_offset_Y INTEGER, add_timing INTEGER, prefab_order INTEGER, drag_scale INTEGER, foodstuff_category INTEGER, gain_exp INTEGER, image_url TEXT, image_name TEXT);
INSERT INTO foodstuff_masters (code, shop_code, foodstuff_type, level, name, prefab_name, note, process_type, topping_type, add_order, cost, drag_offset_X, drag_offset_Y, add_timing, prefab_order, drag_scale, foodstuff_category, gain_exp, image_url, image_name) VALUES
(2010, 2, 1, 0, 'Rice', 'Food_01_00', '', 1, 0, 0, 10, 0, 0, 0, 0, 1.0, 1, 2, '', ''),
(2011, 2, 1, 1, 'Rice Lv2', 'Food_01_01', '', 1, 0, 0, 12, 0, 0, 0, 0, 1.0, 1, 2, '', ''),
(2020, 2, 2, 0, 'Tuna', 'Food_02_00', '', 3, 1, 1, 5, 0, 0, 2, 1, 1.0, 2, 2, '', ''),
(2021, 2, 2, 1, 'Tuna Lv2', 'Food_02_01', '', 3, 1, 1, 7, 0, 0, 2, 1, 1.0, 2, 2, '', ''),
(2030, 2, 3, 0, 'Tea', 'Food_03_00', '', 3, 0, 0, 5, 0, 0, 0, 0, 1.0, 3, 2, '', ''),
(2031, 2, 3, 1, 'Tea Lv2', 'Food_03_01', '', 3, 0, 0, 7, 0, 0, 0, 0, 1.0, 3, 2, '', ''),
(2050, 2, 5, 0, 'Salmon', 'Food_05_00', '', 3, 1, 1, 6, 0, 0, 2, 1, 1.0, 2, 2, '', ''),
(2051, 2, 5, 1, 'Salmon Lv2', 'Food_05_01', '', 3, 1, 1, 8, 0, 0, 2, 1, 1.0, 2, 2, '', ''),
(2040, 2, 4, 0, 'Special Plate', 'Food_04_00', '', 3, 0, 0, 20, 0, 0, 0, 0, 1.0, 4, 2, '', ''),
(2041, 2, 4, 1, 'Special Plate Lv2', 'Food_04_01', '', 3, 0, 0, 25, 0, 0, 0, 0, 1.0, 4, 2, '', ''),
(3010, 3, 1, 0, 'Noodles', 'Food_01_00', '', 1, 0, 0, 10, 0, 0, 0, 0, 1.0, 1, 2, '', ''),
(3011, 3, 1, 1, 'Noodles Lv2', 'Food_01_01', '', 1, 0, 0, 12, 0, 0, 0, 0, 1.0, 1, 2, '', ''),
(3020, 3, 2, 0, 'Egg', 'Food_02_00', '', 3, 1, 1, 5, 0, 0, 2, 1, 1.0, 2, 2, '', ''),
(3021, 3, 2, 1, 'Egg Lv2', 'Food_02_01', '', 3, 1, 1, 7, 0, 0, 2, 1, 1.0, 2, 2, '', ''),
(3040, 3, 4, 0, 'Special Bowl', 'Food_04_00', '', 3, 0, 0, 20, 0, 0, 0, 0, 1.0, 4, 2, '', ''),
(3041, 3, 4, 1, 'Special Bowl Lv2', 'Food_04_01', '', 3, 0, 0, 25, 0, 0, 0, 0, 1.0, 4, 2, '', ''),
(16010, 16, 1, 0, 'Pancake', 'Food_01_00', '', 1, 0, 0, 10, 0, 0, 0, 0, 1.0, 1, 2, '', ''),
(16020, 16, 2, 0, 'Berry', 'Food_02_00', '', 3, 1, 1, 5, 0, 0, 2, 1, 1.0, 2, 2, '', ''),
(18010, 18, 1, 0, 'Bun', 'Food_01_00', '', 1, 0, 0, 10, 0, 0, 0, 0, 1.0, 1, 2, '', ''),
(18020, 18, 2, 0, 'Patty', 'Food_02_00', '', 3, 1, 1, 5, 0, 0, 2, 1, 1.0, 2, 2, '', '');

-- code = shop*1000 + n; stuff_types = topping foodstuff types
CREATE TABLE recipe_masters (code INTEGER, shop_code INTEGER, base_type INTEGER, stuff_types TEXT, prefab_name TEXT, recipe_type INTEGER);
INSERT INTO recipe_masters (code, shop_code, base_type, stuff_types, prefab_name, recipe_type) VALUES
(2001, 2, 1, '', 'Recipe_01', 1),
(2002, 2, 1, '2', 'Recipe_02', 1),
(2003, 2, 3, '', 'Recipe_03', 1),
(2004, 2, 1, '2,5', 'Recipe_04', 1),
(3001, 3, 1, '', 'Recipe_01', 1),
(3002, 3, 1, '2', 'Recipe_02', 1),
(16001, 16, 1, '2', 'Recipe_01', 1),
(18001, 18, 1, '2', 'Recipe_01', 1);

-- shop 2 opens at start (the code's first shop), shop 3 at player rank 2; 16 and 18 are the collaboration
-- shops (stage_type 2), open at start: 16 of collabo 1, 18 of the MD collaboration 2, which takes the home's place
-- of shop 6 (HomeScene.CreateShopIcons; shop 6 opens at rank 10 and has no levels here)
CREATE TABLE shop_masters (code INTEGER, name TEXT, shop_type TEXT, description TEXT, note TEXT, stage_type INTEGER, area_code INTEGER, require_player_level INTEGER, price_coin INTEGER, price_gem INTEGER, cashback_gem INTEGER, recharge_food_type INTEGER, recharge_amount INTEGER, recharge_price INTEGER, bonus_unlock_level INTEGER, force_unlock_price INTEGER, assets_file_size INTEGER, bgm_code INTEGER, start_utime INTEGER);
INSERT INTO shop_masters (code, name, shop_type, description, note, stage_type, area_code, require_player_level, price_coin, price_gem, cashback_gem, recharge_food_type, recharge_amount, recharge_price, bonus_unlock_level, force_unlock_price, assets_file_size, bgm_code, start_utime) VALUES
(2, 'Sushi Restaurant', 'MY_002', '', '', 1, 1, 0, 0, 0, 0, 4, 3, 10, 3, 50, 6, 2, 0),
(3, 'Ramen Restaurant', 'MY_003', '', '', 1, 1, 2, 0, 0, 0, 4, 3, 10, 3, 50, 6, 4, 0),
(4, 'Curry House', 'MY_004', '', '', 1, 1, 1, 1500, 0, 0, 4, 3, 10, 3, 50, 6, 2, 0),
(6, 'Steak House', 'MY_006', '', '', 1, 1, 10, 5000, 0, 0, 4, 3, 10, 3, 50, 6, 2, 0),
(16, 'Collabo Cafe', 'MY_016', '', '', 2, 1, 0, 0, 0, 0, 4, 3, 10, 3, 50, 6, 2, 0),
(18, 'Partner Burger', 'MY_018', '', '', 2, 1, 0, 0, 0, 0, 4, 3, 10, 3, 50, 6, 2, 0);

-- two per level; code = level code*10 + n; orders are recipe codes of foods open at that level; level 2's second
-- customer gets all its patience back (recover_time 100%) for each dish served
CREATE TABLE customer_masters (code INTEGER, shop_level_code INTEGER, person_code INTEGER, appear_order INTEGER, appear_time INTEGER, position INTEGER, wait_time INTEGER, normal_time INTEGER, anger_time INTEGER, perfect_tip INTEGER, max_tip INTEGER, normal_tip INTEGER, recipe_codes TEXT, recover_time INTEGER, shop_code INTEGER);
INSERT INTO customer_masters (code, shop_level_code, person_code, appear_order, appear_time, position, wait_time, normal_time, anger_time, perfect_tip, max_tip, normal_tip, recipe_codes, recover_time, shop_code) VALUES
(20011, 2001, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2001', 30, 2),
(20012, 2001, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2003', 30, 2),
(20021, 2002, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2002', 30, 2),
(20022, 2002, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2001,2003', 100, 2),
(20031, 2003, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2002', 30, 2),
(20032, 2003, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2001,2003', 30, 2),
(20041, 2004, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20042, 2004, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20051, 2005, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20052, 2005, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20061, 2006, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20062, 2006, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20071, 2007, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20072, 2007, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20081, 2008, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20082, 2008, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20091, 2009, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20092, 2009, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20101, 2010, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20102, 2010, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20111, 2011, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20112, 2011, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20121, 2012, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20122, 2012, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20131, 2013, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20132, 2013, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20141, 2014, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20142, 2014, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20151, 2015, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20152, 2015, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20161, 2016, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20162, 2016, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20171, 2017, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20172, 2017, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20181, 2018, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20182, 2018, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20191, 2019, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20192, 2019, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20201, 2020, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20202, 2020, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20211, 2021, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20212, 2021, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20221, 2022, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20222, 2022, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20231, 2023, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20232, 2023, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20241, 2024, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20242, 2024, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20251, 2025, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20252, 2025, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20261, 2026, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20262, 2026, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20271, 2027, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20272, 2027, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20281, 2028, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20282, 2028, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20291, 2029, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20292, 2029, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20301, 2030, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20302, 2030, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20311, 2031, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20312, 2031, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20321, 2032, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20322, 2032, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20331, 2033, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20332, 2033, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20341, 2034, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20342, 2034, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20351, 2035, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20352, 2035, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20361, 2036, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20362, 2036, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20371, 2037, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20372, 2037, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20381, 2038, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20382, 2038, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20391, 2039, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20392, 2039, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(20401, 2040, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '2004', 30, 2),
(20402, 2040, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '2002,2003', 30, 2),
(30011, 3001, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '3001', 30, 3),
(30012, 3001, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '3002', 30, 3),
(30021, 3002, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '3001', 30, 3),
(30022, 3002, 2, 2, 10, 2, 30, 60, 30, 15, 10, 5, '3002', 30, 3),
(160011, 16001, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '16001', 30, 16),
(160021, 16002, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '16001', 30, 16),
(180011, 18001, 1, 1, 2, 1, 30, 60, 30, 15, 10, 5, '18001', 30, 18);

-- code = shop*1000 + level; shop 2 has 40 levels (the extra stage opens after 40), shops 3 and 16 have 2, 18 has 1
-- earnings_star1-3 are scores (CookingRecordVO: coins x 10 + max combo x 50 + perfects x 77): on shop 2, one dish of two
-- served scores 200-380 (1 star), both 450-900 (3 stars)
CREATE TABLE shop_level_masters (code INTEGER, shop_code INTEGER, level INTEGER, customer_count INTEGER, time_limit INTEGER, earnings_star1 INTEGER, earnings_star2 INTEGER, earnings_star3 INTEGER, eval_excellent_ratio INTEGER, eval_great_ratio INTEGER, eval_good_ratio INTEGER, profits INTEGER, profits_cycle INTEGER, clear_coin INTEGER);
INSERT INTO shop_level_masters (code, shop_code, level, customer_count, time_limit, earnings_star1, earnings_star2, earnings_star3, eval_excellent_ratio, eval_great_ratio, eval_good_ratio, profits, profits_cycle, clear_coin) VALUES
(2001, 2, 1, 2, 60, 150, 290, 400, 10, 20, 30, 10, 1, 10),
(2002, 2, 2, 2, 60, 240, 390, 540, 10, 20, 30, 10, 1, 10),
(2003, 2, 3, 2, 60, 240, 390, 540, 10, 20, 30, 10, 1, 10),
(2004, 2, 4, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2005, 2, 5, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2006, 2, 6, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2007, 2, 7, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2008, 2, 8, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2009, 2, 9, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2010, 2, 10, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2011, 2, 11, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2012, 2, 12, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2013, 2, 13, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2014, 2, 14, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2015, 2, 15, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2016, 2, 16, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2017, 2, 17, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2018, 2, 18, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2019, 2, 19, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2020, 2, 20, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2021, 2, 21, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2022, 2, 22, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2023, 2, 23, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2024, 2, 24, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2025, 2, 25, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2026, 2, 26, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2027, 2, 27, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2028, 2, 28, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2029, 2, 29, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2030, 2, 30, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2031, 2, 31, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2032, 2, 32, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2033, 2, 33, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2034, 2, 34, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2035, 2, 35, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2036, 2, 36, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2037, 2, 37, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2038, 2, 38, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2039, 2, 39, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(2040, 2, 40, 2, 60, 280, 460, 640, 10, 20, 30, 10, 1, 10),
(3001, 3, 1, 2, 60, 220, 360, 500, 10, 20, 30, 10, 1, 10),
(3002, 3, 2, 2, 60, 220, 360, 500, 10, 20, 30, 10, 1, 10),
(16001, 16, 1, 2, 60, 220, 360, 500, 10, 20, 30, 10, 1, 10),
(16002, 16, 2, 2, 60, 220, 360, 500, 10, 20, 30, 10, 1, 10),
(18001, 18, 1, 2, 60, 220, 360, 500, 10, 20, 30, 10, 1, 10);

CREATE TABLE person_masters (code INTEGER, position01 INTEGER, position02 INTEGER, position03 INTEGER, position04 INTEGER, position05 INTEGER, voice INTEGER, voice_come INTEGER, voice_become_excellent INTEGER, voice_become_great INTEGER, voice_become_none INTEGER, voice_return INTEGER, voice_perfect INTEGER, voice_excellent INTEGER, voice_great INTEGER, voice_none INTEGER, voice_bonus_item INTEGER, voice_substitute INTEGER);
INSERT INTO person_masters (code, position01, position02, position03, position04, position05, voice, voice_come, voice_become_excellent, voice_become_great, voice_become_none, voice_return, voice_perfect, voice_excellent, voice_great, voice_none, voice_bonus_item, voice_substitute) VALUES
(1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0),
(2, 2, 2, 2, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);

-- code = shop*1000 + 500 + type*10 + level
CREATE TABLE cookware_masters (code INTEGER, shop_code INTEGER, name TEXT, note TEXT, cookware_type INTEGER, level INTEGER, cookware_category INTEGER, durability INTEGER, cook_time INTEGER, amount INTEGER, burnt_time INTEGER, repair_cost INTEGER);
INSERT INTO cookware_masters (code, shop_code, name, note, cookware_type, level, cookware_category, durability, cook_time, amount, burnt_time, repair_cost) VALUES
(2510, 2, 'Pot', '', 1, 0, 2, -1, 3.0, 2, 6.0, 0),
(2511, 2, 'Pot Lv2', '', 1, 1, 3, -1, 2.5, 3, 6.0, 0),
(2512, 2, 'Pot Lv3', '', 1, 2, 3, -1, 2.0, 4, 6.0, 0),
(2520, 2, 'Tea Server', '', 2, 0, 1, -1, 3.0, 2, 6.0, 0),
(2521, 2, 'Tea Server Lv2', '', 2, 1, 1, -1, 2.5, 3, 6.0, 0),
(3510, 3, 'Pot', '', 1, 0, 2, -1, 3.0, 2, 6.0, 0),
(3511, 3, 'Pot Lv2', '', 1, 1, 3, -1, 2.5, 3, 6.0, 0),
(16510, 16, 'Griddle', '', 1, 0, 2, -1, 3.0, 2, 6.0, 0),
(18510, 18, 'Grill', '', 1, 0, 2, -1, 3.0, 2, 6.0, 0);

-- one per kitchen item (type_code = item code, code = item code); article_code = the item's level-0 code; grade = level;
-- require_clear_level: levels cleared before the item at that grade shows (cookware and interior grades: 0)
CREATE TABLE upgrade_masters (code INTEGER, shop_code INTEGER, upgrade_type INTEGER, type_code INTEGER, price_coin INTEGER, price_gem INTEGER, req_time INTEGER, no_time_upgrade_gem INTEGER, gain_exp INTEGER, upgrade_order INTEGER, article_code INTEGER, grade INTEGER, require_clear_level INTEGER, require_type_code INTEGER);
INSERT INTO upgrade_masters (code, shop_code, upgrade_type, type_code, price_coin, price_gem, req_time, no_time_upgrade_gem, gain_exp, upgrade_order, article_code, grade, require_clear_level, require_type_code) VALUES
(2010, 2, 1, 2010, 0, 0, 0, 0, 0, 1, 2010, 0, 0, 0),
(2011, 2, 1, 2011, 100, 0, 0, 0, 10, 2, 2010, 1, 1, 0),
(2020, 2, 1, 2020, 0, 0, 0, 0, 0, 3, 2020, 0, 0, 0),
(2021, 2, 1, 2021, 100, 0, 0, 0, 10, 4, 2020, 1, 1, 0),
(2030, 2, 1, 2030, 0, 0, 0, 0, 0, 5, 2030, 0, 0, 0),
(2031, 2, 1, 2031, 100, 0, 0, 0, 10, 6, 2030, 1, 1, 0),
(2050, 2, 1, 2050, 0, 0, 0, 0, 0, 7, 2050, 0, 2, 0),
(2051, 2, 1, 2051, 100, 0, 0, 0, 10, 8, 2050, 1, 2, 0),
(2040, 2, 1, 2040, 0, 0, 0, 0, 0, 9, 2040, 0, 3, 0),
(2041, 2, 1, 2041, 100, 0, 0, 0, 10, 9, 2040, 1, 3, 0),
(3010, 3, 1, 3010, 0, 0, 0, 0, 0, 1, 3010, 0, 0, 0),
(3011, 3, 1, 3011, 100, 0, 0, 0, 10, 2, 3010, 1, 1, 0),
(3020, 3, 1, 3020, 0, 0, 0, 0, 0, 3, 3020, 0, 0, 0),
(3021, 3, 1, 3021, 100, 0, 0, 0, 10, 4, 3020, 1, 1, 0),
(3040, 3, 1, 3040, 0, 0, 0, 0, 0, 5, 3040, 0, 3, 0),
(3041, 3, 1, 3041, 100, 0, 0, 0, 10, 5, 3040, 1, 3, 0),
(16010, 16, 1, 16010, 0, 0, 0, 0, 0, 1, 16010, 0, 0, 0),
(16020, 16, 1, 16020, 0, 0, 0, 0, 0, 2, 16020, 0, 0, 0),
(18010, 18, 1, 18010, 0, 0, 0, 0, 0, 1, 18010, 0, 0, 0),
(18020, 18, 1, 18020, 0, 0, 0, 0, 0, 2, 18020, 0, 0, 0),
(2510, 2, 2, 2510, 0, 0, 0, 0, 0, 10, 2510, 0, 0, 0),
(2511, 2, 2, 2511, 100, 0, 0, 2, 10, 11, 2510, 1, 0, 0),
(2512, 2, 2, 2512, 5000, 0, 0, 0, 10, 11, 2510, 2, 0, 0),
(2520, 2, 2, 2520, 0, 0, 0, 0, 0, 12, 2520, 0, 0, 0),
(2521, 2, 2, 2521, 100, 0, 0, 2, 10, 13, 2520, 1, 0, 0),
(3510, 3, 2, 3510, 0, 0, 0, 0, 0, 6, 3510, 0, 0, 0),
(3511, 3, 2, 3511, 100, 0, 0, 2, 10, 7, 3510, 1, 0, 0),
(16510, 16, 2, 16510, 0, 0, 0, 0, 0, 3, 16510, 0, 0, 0),
(18510, 18, 2, 18510, 0, 0, 0, 0, 0, 3, 18510, 0, 0, 0),
(2810, 2, 3, 2810, 0, 0, 0, 0, 0, 14, 2810, 0, 0, 0),
(2811, 2, 3, 2811, 100, 0, 20, 2, 10, 15, 2810, 1, 0, 0),
(2820, 2, 3, 2820, 0, 0, 0, 0, 0, 16, 2820, 0, 0, 0),
(2821, 2, 3, 2821, 100, 0, 60, 2, 10, 17, 2820, 1, 0, 0),
(3810, 3, 3, 3810, 0, 0, 0, 0, 0, 8, 3810, 0, 0, 0),
(3811, 3, 3, 3811, 100, 0, 60, 2, 10, 9, 3810, 1, 0, 0);

-- code = shop*1000 + 800 + position*10 + level
CREATE TABLE interior_masters (code INTEGER, shop_code INTEGER, name TEXT, note TEXT, position INTEGER, level INTEGER, interior_category INTEGER, up_tip INTEGER, up_time INTEGER, up_customer INTEGER, up_evaluation_time INTEGER);
INSERT INTO interior_masters (code, shop_code, name, note, position, level, interior_category, up_tip, up_time, up_customer, up_evaluation_time) VALUES
(2810, 2, 'Counter', '', 1, 0, 1, 0, 0.0, 0, 0.0),
(2811, 2, 'Counter Lv2', '', 1, 1, 1, 5, 0.0, 0, 0.0),
(2820, 2, 'Seats', '', 2, 0, 3, 0, 0.0, 0, 0.0),
(2821, 2, 'Seats Lv2', '', 2, 1, 3, 0, 0.0, 1, 0.0),
(3810, 3, 'Counter', '', 1, 0, 1, 0, 0.0, 0, 0.0),
(3811, 3, 'Counter Lv2', '', 1, 1, 1, 5, 0.0, 0, 0.0);

CREATE TABLE country_masters (code INTEGER, name_ja TEXT, name_en TEXT, iso_code TEXT, timezone TEXT);

CREATE TABLE language_masters (code TEXT, scene TEXT, font_size INTEGER, note TEXT, text_ja TEXT, text_en TEXT, text_fr TEXT, text_it TEXT, text_de TEXT, text_es TEXT, text_ko TEXT, text_hans TEXT, text_hant TEXT, text_ru TEXT, text_pt TEXT, text_th TEXT);

CREATE TABLE rankup_masters (code INTEGER, rank INTEGER, exp INTEGER, total_exp INTEGER, bonus_coin INTEGER, bonus_gem INTEGER, additional_bonus_gem INTEGER, description TEXT);
INSERT INTO rankup_masters (code, rank, exp, total_exp, bonus_coin, bonus_gem, additional_bonus_gem, description) VALUES
(1, 1, 0, 0, 0, 0, 0, ''),
(2, 2, 100, 100, 100, 1, 0, ''),
(3, 3, 200, 300, 100, 1, 0, ''),
(4, 4, 300, 600, 100, 1, 0, ''),
(5, 5, 400, 1000, 100, 1, 5, ''),
(6, 6, 500, 1500, 100, 1, 0, ''),
(7, 7, 600, 2100, 100, 1, 0, ''),
(8, 8, 700, 2800, 100, 1, 0, ''),
(9, 9, 800, 3600, 100, 1, 0, ''),
(10, 10, 900, 4500, 100, 1, 5, '');

-- trophy_type 1 cat, 2 shop icon, 3 medal; unused targets are -1
CREATE TABLE achievement_masters (code INTEGER, name TEXT, description TEXT, trophy_type INTEGER, trophy_code INTEGER, reward_coin INTEGER, reward_exp INTEGER, reward_free_gem INTEGER, target_count INTEGER, area_code INTEGER, shop_code INTEGER, shop_level INTEGER, earnings_stars INTEGER, total_login_count INTEGER, total_coin INTEGER, total_score INTEGER, total_cats INTEGER, google_play_achievement_id TEXT, game_center_achievement_id TEXT, game_center_achievement_id_japan TEXT, google_play_achievement_id_japan TEXT, game_center_achievement_id_overseas TEXT, google_play_achievement_id_overseas TEXT, start_utime INTEGER, note TEXT);
INSERT INTO achievement_masters (code, name, description, trophy_type, trophy_code, reward_coin, reward_exp, reward_free_gem, target_count, area_code, shop_code, shop_level, earnings_stars, total_login_count, total_coin, total_score, total_cats, google_play_achievement_id, game_center_achievement_id, game_center_achievement_id_japan, google_play_achievement_id_japan, game_center_achievement_id_overseas, google_play_achievement_id_overseas, start_utime, note) VALUES
(1, 'Cat 1', 'Log in on 2 days', 1, 1, 50, 10, 0, 0, 1, 0, -1, -1, 2, -1, -1, -1, 'ACHIEVEMENT_ID_CAT_IN_A_SPOON', '', '', 'ACHIEVEMENT_ID_CAT_IN_A_SPOON', '', 'ACHIEVEMENT_ID_CAT_IN_A_SPOON', 0, ''),
(2, 'Ramen Restaurant 1', 'Open the shop', 2, 301, 0, 0, 0, 0, 1, 3, -1, -1, -1, -1, -1, -1, '', '', '', '', '', '', 0, ''),
(3, 'Sushi Restaurant 2', 'Clear level 10', 2, 202, 100, 10, 0, 0, 1, 2, 10, -1, -1, -1, -1, -1, 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_BEGINNER', '', '', 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_BEGINNER', '', 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_BEGINNER', 0, ''),
(4, 'Sushi Restaurant 3', 'Clear level 20', 2, 203, 100, 10, 0, 0, 1, 2, 20, -1, -1, -1, -1, -1, 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_MODERATE', '', '', 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_MODERATE', '', 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_MODERATE', 0, ''),
(5, 'Sushi Restaurant 4', 'Clear level 30', 2, 204, 100, 10, 0, 0, 1, 2, 30, -1, -1, -1, -1, -1, 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_ADVANCED', '', '', 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_ADVANCED', '', 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_ADVANCED', 0, ''),
(6, 'Sushi Restaurant 5', 'Clear level 40', 2, 205, 100, 10, 0, 0, 1, 2, 40, -1, -1, -1, -1, -1, 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_EXPERT', '', '', 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_EXPERT', '', 'ACHIEVEMENT_ID_SUSHI_RESTAURANT_EXPERT', 0, ''),
(7, 'Sushi Restaurant 1', 'Open the shop', 2, 201, 0, 0, 0, 0, 1, 2, -1, -1, -1, -1, -1, -1, '', '', '', '', '', '', 0, ''),
(8, 'Cat 2', 'Collect 6 stars', 1, 2, 50, 10, 0, 0, 1, 0, -1, 6, -1, -1, -1, -1, '', '', '', '', '', '', 0, '');

CREATE TABLE cat_masters (code INTEGER, name TEXT, group_type INTEGER, x_coordinate INTEGER, y_coordinate INTEGER, level INTEGER, rear_display_rate INTEGER, note TEXT, display_order INTEGER);
INSERT INTO cat_masters (code, name, group_type, x_coordinate, y_coordinate, level, rear_display_rate, note, display_order) VALUES
(1, 'Cat 1', 1, 0, 0, 1, 0.0, '', 1),
(2, 'Cat 2', 2, 0, 0, 1, 0.0, '', 2);

-- code = shop*100 + icon level (stage level / 10 + 1)
CREATE TABLE shop_icon_masters (code INTEGER, name TEXT, shop_code INTEGER, group_type INTEGER, x_coordinate INTEGER, y_coordinate INTEGER, level INTEGER, note TEXT);
INSERT INTO shop_icon_masters (code, name, shop_code, group_type, x_coordinate, y_coordinate, level, note) VALUES
(201, 'Sushi Restaurant 1', 2, 2, 0, 0, 1, ''),
(202, 'Sushi Restaurant 2', 2, 2, 0, 0, 2, ''),
(203, 'Sushi Restaurant 3', 2, 2, 0, 0, 3, ''),
(204, 'Sushi Restaurant 4', 2, 2, 0, 0, 4, ''),
(205, 'Sushi Restaurant 5', 2, 2, 0, 0, 5, ''),
(301, 'Ramen Restaurant 1', 3, 3, 0, 0, 1, ''),
(401, 'Curry House 1', 4, 4, 0, 0, 1, '');

CREATE TABLE medal_masters (code INTEGER, name TEXT, x_coordinate INTEGER, y_coordinate INTEGER, note TEXT, shop_code INTEGER, displayed_order INTEGER);
INSERT INTO medal_masters (code, name, x_coordinate, y_coordinate, note, shop_code, displayed_order) VALUES
(1, 'Medal 1', 0, 0, '', 3, 1);

CREATE TABLE stage_tutorial_masters (shop_code INTEGER, code INTEGER, next_code INTEGER, description TEXT, cookware_type INTEGER, foodstuff_type INTEGER, touchable_cookware_type INTEGER, touchable_foodstuff_type INTEGER, action_type INTEGER, finish_action_type INTEGER, x_coordinate INTEGER, y_coordinate INTEGER, touchable INTEGER, finger_navigator INTEGER, finger_navigator_start_x_coordinate INTEGER, finger_navigator_start_y_coordinate INTEGER, finger_navigator_end_x_coordinate INTEGER, finger_navigator_end_y_coordinate INTEGER, finger_navigator_rotation INTEGER, finger_navigator_moving_time INTEGER, circle_navigator INTEGER, circle_navigator_x_coordinate INTEGER, circle_navigator_y_coordinate INTEGER, circle_navigator_rotation INTEGER, circle_navigator_x_axis_scale INTEGER, circle_navigator_y_axis_scale INTEGER, speed_up_cookware_type INTEGER, speed_up_cookware_time INTEGER, stop_game_time INTEGER, operation_disable INTEGER, level INTEGER, note TEXT, group_type INTEGER);
INSERT INTO stage_tutorial_masters (shop_code, code, next_code, description, cookware_type, foodstuff_type, touchable_cookware_type, touchable_foodstuff_type, action_type, finish_action_type, x_coordinate, y_coordinate, touchable, finger_navigator, finger_navigator_start_x_coordinate, finger_navigator_start_y_coordinate, finger_navigator_end_x_coordinate, finger_navigator_end_y_coordinate, finger_navigator_rotation, finger_navigator_moving_time, circle_navigator, circle_navigator_x_coordinate, circle_navigator_y_coordinate, circle_navigator_rotation, circle_navigator_x_axis_scale, circle_navigator_y_axis_scale, speed_up_cookware_type, speed_up_cookware_time, stop_game_time, operation_disable, level, note, group_type) VALUES
(2, 1, 2, 'STAGE_TUTORIAL_1', 0, 0, 0, 1, 5, 2, 0, 0, 1, 0, 0, 0, 0, 0, 0, 1.0, 0, 0, 0, 0, 1.0, 1.0, 0, 0.0, 0, 0, 1, '', 0),
(2, 2, 0, 'STAGE_TUTORIAL_2', 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1.0, 0, 0, 0, 0, 1.0, 1.0, 0, 0.0, 0, 0, 1, '', 0),
(2, 3, 0, 'STAGE_TUTORIAL_3', 0, 0, 0, 0, 10, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1.0, 0, 0, 0, 0, 1.0, 1.0, 0, 0.0, 0, 0, 2, '', 0);

CREATE TABLE tutorial_masters (code INTEGER, next_code INTEGER, description TEXT, x_coordinate INTEGER, y_coordinate INTEGER, group_type INTEGER, finger_navigator INTEGER, finger_navigator_start_x_coordinate INTEGER, finger_navigator_start_y_coordinate INTEGER, finger_navigator_end_x_coordinate INTEGER, finger_navigator_end_y_coordinate INTEGER, finger_navigator_rotation INTEGER, finger_navigator_moving_time INTEGER, circle_navigator INTEGER, circle_navigator_x_coordinate INTEGER, circle_navigator_y_coordinate INTEGER, circle_navigator_rotation INTEGER, circle_navigator_x_axis_scale INTEGER, circle_navigator_y_axis_scale INTEGER, dummy_button INTEGER, dummy_button_x_coordinate INTEGER, dummy_button_y_coordinate INTEGER, dummy_button_width INTEGER, dummy_button_height INTEGER, tutorial_scene INTEGER, necessary_user_rank INTEGER, note TEXT);
INSERT INTO tutorial_masters (code, next_code, description, x_coordinate, y_coordinate, group_type, finger_navigator, finger_navigator_start_x_coordinate, finger_navigator_start_y_coordinate, finger_navigator_end_x_coordinate, finger_navigator_end_y_coordinate, finger_navigator_rotation, finger_navigator_moving_time, circle_navigator, circle_navigator_x_coordinate, circle_navigator_y_coordinate, circle_navigator_rotation, circle_navigator_x_axis_scale, circle_navigator_y_axis_scale, dummy_button, dummy_button_x_coordinate, dummy_button_y_coordinate, dummy_button_width, dummy_button_height, tutorial_scene, necessary_user_rank, note) VALUES
(1, 2, 'TUTORIAL_1', 0, 0, 0, 0, 0, 0, 0, 0, 0, 1.0, 0, 0, 0, 0, 1.0, 1.0, 0, 0, 0, 0, 0, 5, 0, ''),
(2, 0, 'TUTORIAL_2', 0, 0, 0, 0, 0, 0, 0, 0, 0, 1.0, 0, 0, 0, 0, 1.0, 1.0, 0, 0, 0, 0, 0, 5, 0, ''),
(3, 0, 'TUTORIAL_3', 0, 0, 0, 0, 0, 0, 0, 0, 0, 1.0, 0, 0, 0, 0, 1.0, 1.0, 1, 0, 0, 100, 100, 43, 0, ''),
(4, 0, 'TUTORIAL_4', 0, 0, 0, 0, 0, 0, 0, 0, 0, 1.0, 0, 0, 0, 0, 1.0, 1.0, 1, 0, 0, 100, 100, 42, 0, '');

CREATE TABLE review_masters (code INTEGER, description TEXT, gem INTEGER, flag_type INTEGER, shop_code INTEGER, value INTEGER, redisplay INTEGER, note TEXT);
INSERT INTO review_masters (code, description, gem, flag_type, shop_code, value, redisplay, note) VALUES
(1, 'Please rate this app.', 5, 1, 2, 3, 0, ''),
(2, 'Please rate this app.', 5, 2, 0, 5, 0, '');

-- store_type 2 = Android; client_type 1 Japan, 2 overseas
CREATE TABLE store_masters (code INTEGER, store_type INTEGER, client_type INTEGER, product_id TEXT, yen INTEGER, price INTEGER, price_locale TEXT, paid_gem INTEGER, free_gem INTEGER, coin INTEGER, bridge_product_name TEXT, bridge_product_name_free TEXT, available INTEGER, tier INTEGER);
INSERT INTO store_masters (code, store_type, client_type, product_id, yen, price, price_locale, paid_gem, free_gem, coin, bridge_product_name, bridge_product_name_free, available, tier) VALUES
(1, 2, 1, 'gem_100', 120, 120.0, 'JPY', 100, 0, 0, '', '', 1, 1),
(2, 2, 1, 'gem_500', 600, 600.0, 'JPY', 500, 50, 0, '', '', 1, 2),
(5, 2, 1, 'gem_1200', 9800, 9800.0, 'JPY', 1200, 200, 0, '', '', 1, 3),
(3, 2, 2, 'gem_100', 0, 0.99, 'USD', 100, 0, 0, '', '', 1, 1),
(4, 2, 2, 'gem_500', 0, 4.99, 'USD', 500, 50, 0, '', '', 1, 2);

CREATE TABLE campaign_masters (code INTEGER, expire_time INTEGER, shop_code INTEGER, shop_level INTEGER, over_shop_level INTEGER, first_pay INTEGER, login_count INTEGER, no_login_count INTEGER, lower_charge_money INTEGER, upper_charge_money INTEGER, lower_user_rank INTEGER, upper_user_rank INTEGER, lower_total_gem INTEGER, upper_total_gem INTEGER, title TEXT, body TEXT, overwritable INTEGER, repeat_count INTEGER);
INSERT INTO campaign_masters (code, expire_time, shop_code, shop_level, over_shop_level, first_pay, login_count, no_login_count, lower_charge_money, upper_charge_money, lower_user_rank, upper_user_rank, lower_total_gem, upper_total_gem, title, body, overwritable, repeat_count) VALUES
(1, 86400, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 'Bonus gems', 'Extra gems with each pack.', 0, 0);

CREATE TABLE campaign_store_masters (code INTEGER, campaign_code INTEGER, store_code INTEGER, client_type INTEGER, store_type INTEGER, free_gem INTEGER, coin INTEGER, expire_count INTEGER);
INSERT INTO campaign_store_masters (code, campaign_code, store_code, client_type, store_type, free_gem, coin, expire_count) VALUES
(1, 1, 1, 1, 2, 10, 0, 1),
(2, 1, 3, 2, 2, 10, 0, 1);

CREATE TABLE event_masters (code INTEGER, event_name TEXT, description TEXT, event_type INTEGER, shop_code INTEGER, price_coin INTEGER, price_gem INTEGER, country INTEGER, available INTEGER, start_utime INTEGER, end_utime INTEGER, announcement_start_utime INTEGER, ranking_reward_receipt_utime_limit INTEGER, collect_reward_receipt_utime_limit INTEGER, url TEXT, note TEXT, participation_reward_gem INTEGER, participation_reward_coin INTEGER, past_ranking_display_utime_limit INTEGER);
INSERT INTO event_masters (code, event_name, description, event_type, shop_code, price_coin, price_gem, country, available, start_utime, end_utime, announcement_start_utime, ranking_reward_receipt_utime_limit, collect_reward_receipt_utime_limit, url, note, participation_reward_gem, participation_reward_coin, past_ranking_display_utime_limit) VALUES
(1, 'Ranking Event', '', 3, 3, 0, 0, 1, 1, 0, 2100000000, 2100000000, 2147483647, 2147483647, '', '', 1, 10, 2147483647);

CREATE TABLE collect_item_masters (code INTEGER, event_code INTEGER, item_type INTEGER, item_codes TEXT, name TEXT);
INSERT INTO collect_item_masters (code, event_code, item_type, item_codes, name) VALUES
(1, 1, 1, '3002', 'Egg Ramen');

CREATE TABLE collect_reward_masters (code INTEGER, event_code INTEGER, collect_item_code INTEGER, collect_item_count INTEGER, grade INTEGER, grade_name TEXT, reward_index INTEGER, reward_type INTEGER, reward_code INTEGER, reward_quantity INTEGER);
INSERT INTO collect_reward_masters (code, event_code, collect_item_code, collect_item_count, grade, grade_name, reward_index, reward_type, reward_code, reward_quantity) VALUES
(1, 1, 1, 5, 1, '', 1, 1, 0, 50),
(2, 1, 1, 10, 2, '', 2, 2, 0, 1);

CREATE TABLE ranking_reward_masters (code INTEGER, reward_index INTEGER, reward_type INTEGER, reward_code INTEGER, reward_quantity INTEGER);
INSERT INTO ranking_reward_masters (code, reward_index, reward_type, reward_code, reward_quantity) VALUES
(1, 1, 1, 0, 100),
(2, 2, 6, 1, 1);

CREATE TABLE shop_extra_level_masters (code INTEGER, shop_code INTEGER, level INTEGER, eval_excellent_ratio INTEGER, eval_great_ratio INTEGER, eval_good_ratio INTEGER, combo_for_score INTEGER, perfect_for_score INTEGER);
INSERT INTO shop_extra_level_masters (code, shop_code, level, eval_excellent_ratio, eval_great_ratio, eval_good_ratio, combo_for_score, perfect_for_score) VALUES
(2001, 2, 1, 10, 20, 30, 10, 20);

CREATE TABLE extra_customer_masters (code INTEGER, shop_code INTEGER, shop_extra_level_code INTEGER, person_code INTEGER, group_type INTEGER, appear_order INTEGER, appear_time INTEGER, position INTEGER, wait_time INTEGER, normal_time INTEGER, anger_time INTEGER, recover_time INTEGER, recipe_codes TEXT);
INSERT INTO extra_customer_masters (code, shop_code, shop_extra_level_code, person_code, group_type, appear_order, appear_time, position, wait_time, normal_time, anger_time, recover_time, recipe_codes) VALUES
(20001, 2, 2001, 1, 1, 1, 2, 1, 30, 60, 30, 30, '2002'),
(20002, 2, 2001, 2, 1, 2, 8, 2, 30, 60, 30, 30, '2003'),
(20003, 2, 2001, 1, 2, 3, 14, 1, 30, 60, 30, 30, '2004'),
(20004, 2, 2001, 2, 2, 4, 20, 2, 30, 60, 30, 30, '2001,2003');

CREATE TABLE ranking_masters (code INTEGER, event_code INTEGER, group_type INTEGER, group_code INTEGER, grade INTEGER, upper_rank INTEGER, lower_rank INTEGER, grade_color TEXT, ranking_reward_codes TEXT);
INSERT INTO ranking_masters (code, event_code, group_type, group_code, grade, upper_rank, lower_rank, grade_color, ranking_reward_codes) VALUES
(1, 1, 1, 0, 1, 1, 100, 'FFFFFF', '1,2'),
(2, 1, 1, 0, 2, 101, 1000, 'CCCCCC', '1'),
(3, 1, 2, 1, 1, 1, 100, 'FFFFFF', '1');

CREATE TABLE bingo_masters (code INTEGER, month INTEGER, client_type INTEGER, seat_codes TEXT);
INSERT INTO bingo_masters (code, month, client_type, seat_codes) VALUES
(1, 0, 1, '1,2');

CREATE TABLE bingo_seat_masters (code INTEGER, food_codes TEXT, price_coin INTEGER, prize_gem INTEGER, modified_bingo_rate INTEGER);
INSERT INTO bingo_seat_masters (code, food_codes, price_coin, prize_gem, modified_bingo_rate) VALUES
(1, '1,2,3,4,5,6,7,8,9', 100, 10, 1.0),
(2, '10,11,12,13,14,15,16,17,18', 100, 20, 1.0);

CREATE TABLE food_masters (code INTEGER, name TEXT, image_url TEXT, url TEXT, hit_flag INTEGER, common_mail_code INTEGER);
INSERT INTO food_masters (code, name, image_url, url, hit_flag, common_mail_code) VALUES
(1, 'Tuna', '', '', 1, 0),
(2, 'Salmon', '', '', 0, 0),
(3, 'Egg', '', '', 0, 0),
(4, 'Shrimp', '', '', 0, 0),
(5, 'Squid', '', '', 0, 0),
(6, 'Eel', '', '', 0, 0),
(7, 'Octopus', '', '', 0, 0),
(8, 'Sea Urchin', '', '', 0, 0),
(9, 'Salmon Roe', '', '', 0, 0),
(10, 'Rice Ball', '', '', 0, 0),
(11, 'Miso Soup', '', '', 0, 0),
(12, 'Tempura', '', '', 0, 0),
(13, 'Udon', '', '', 0, 0),
(14, 'Soba', '', '', 0, 0),
(15, 'Gyoza', '', '', 0, 0),
(16, 'Curry', '', '', 0, 0),
(17, 'Omelette', '', '', 0, 0),
(18, 'Dumpling', '', '', 0, 0);

CREATE TABLE banner_masters (code INTEGER, scene INTEGER, banner_type INTEGER, type_code INTEGER, country INTEGER, url TEXT, description_url TEXT, description TEXT, image_url TEXT, display_order INTEGER, start_display_utime INTEGER, end_display_utime INTEGER);
INSERT INTO banner_masters (code, scene, banner_type, type_code, country, url, description_url, description, image_url, display_order, start_display_utime, end_display_utime) VALUES
(1, 2, 3, 0, 1, '', '', 'Login bonus bingo', '', 1, 0, 2147483647),
(2, 1, 3, 0, 1, '', '', 'Information', '', 2, 0, 2147483647),
(3, 1, 1, 1, 1, '', '', 'Ranking event', '', 3, 0, 2147483647);

-- collabo_type 1: a collaboration stage (event icon), 2: the MD collaboration (stamps at partner shops);
-- country is a region as above. participation_reward_*: paid when the MD collaboration's stage is unlocked.
CREATE TABLE collabo_masters (code INTEGER, collabo_name TEXT, shop_code INTEGER, balloon_text TEXT, signboard_url TEXT, collabo_banner_url TEXT, description_url TEXT, description_url_2 TEXT, description TEXT, collabo_type INTEGER, country INTEGER, start_utime INTEGER, end_utime INTEGER, participation_reward_gem INTEGER, participation_reward_coin INTEGER, available INTEGER);
INSERT INTO collabo_masters (code, collabo_name, shop_code, balloon_text, signboard_url, collabo_banner_url, description_url, description_url_2, description, collabo_type, country, start_utime, end_utime, participation_reward_gem, participation_reward_coin, available) VALUES
(1, 'Collabo Cafe Fair', 16, 'Collabo!', '', '', '', '', '', 1, 3, 0, 2100000000, 0, 0, 1),
(2, 'Partner Burger Stamp Rally', 18, 'Stamps!', '', '', '', '', '', 2, 2, 0, 2100000000, 5, 500, 1);

-- use_type 1: for clearing the stage level, 2: for the stamp count "level" (the MD collaboration's stamps beyond
-- its levels fill a gauge to 100); reward_type 0 a (meal) ticket, 1 coin, 2 free gem
CREATE TABLE collabo_reward_masters (code INTEGER, collabo_code INTEGER, use_type INTEGER, level INTEGER, reward_index INTEGER, reward_type INTEGER, reward_code INTEGER, reward_quantity INTEGER, image_url TEXT);
INSERT INTO collabo_reward_masters (code, collabo_code, use_type, level, reward_index, reward_type, reward_code, reward_quantity, image_url) VALUES
(101, 1, 1, 1, 1, 1, 0, 300, ''),
(102, 1, 1, 2, 1, 2, 0, 5, ''),
(201, 2, 1, 1, 1, 1, 0, 100, ''),
(202, 2, 2, 2, 1, 0, 1, 1, ''),
(203, 2, 2, 20, 1, 2, 0, 10, '');

CREATE TABLE special_login_bonus_masters (code INTEGER, bonus_type INTEGER, no_login_count INTEGER, description TEXT);
INSERT INTO special_login_bonus_masters (code, bonus_type, no_login_count, description) VALUES
(1, 1, 7, 'Comeback bonus');

CREATE TABLE special_login_reward_masters (code INTEGER, special_login_bonus_code INTEGER, login_count INTEGER, reward_index INTEGER, reward_type INTEGER, reward_num INTEGER, quantity INTEGER);
INSERT INTO special_login_reward_masters (code, special_login_bonus_code, login_count, reward_index, reward_type, reward_num, quantity) VALUES
(1, 1, 1, 1, 1, 100, 1),
(2, 1, 2, 1, 1, 200, 1),
(3, 1, 3, 1, 2, 5, 1),
(4, 1, 4, 1, 1, 400, 1),
(5, 1, 5, 1, 1, 500, 1),
(6, 1, 6, 1, 1, 600, 1),
(7, 1, 7, 1, 2, 5, 1);

CREATE TABLE tips_masters (note TEXT, code INTEGER, description TEXT, scene INTEGER, condition INTEGER);

CREATE TABLE shop_level_reward_masters (code INTEGER, shop_code INTEGER, level INTEGER, target_description TEXT, cleared_description TEXT, reward_free_gem INTEGER);
INSERT INTO shop_level_reward_masters (code, shop_code, level, target_description, cleared_description, reward_free_gem) VALUES
(1, 2, 5, 'Clear level 5', 'Level 5 cleared', 5);

-- Advertisement 1: a reward video for Japan, offered at most once an hour; 2: an interstitial otherwise.
CREATE TABLE advertisement_masters (code INTEGER, country INTEGER, scene INTEGER, result_count INTEGER, user_rank INTEGER, total_login_count INTEGER, shop_code INTEGER, shop_level INTEGER, disable_interval INTEGER, ad_type INTEGER, reward_free_gem_list TEXT);
INSERT INTO advertisement_masters (code, country, scene, result_count, user_rank, total_login_count, shop_code, shop_level, disable_interval, ad_type, reward_free_gem_list) VALUES
(1, 2, 1, 0, 0, 0, 0, 0, 3600, 2, '1,2,3'),
(2, 1, 1, 0, 0, 0, 0, 0, 0, 1, '');
