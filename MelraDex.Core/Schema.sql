-- The MelraDex tables that the rapid API reads and writes. Safe to run again.
CREATE TABLE IF NOT EXISTS vendors (id serial PRIMARY KEY, name text NOT NULL);
CREATE TABLE IF NOT EXISTS sites (id serial PRIMARY KEY, url text NOT NULL);
CREATE TABLE IF NOT EXISTS products (id serial PRIMARY KEY, name text NOT NULL);
CREATE TABLE IF NOT EXISTS rapid_jobs (
    id serial PRIMARY KEY,
    vendor_id int NOT NULL REFERENCES vendors (id),
    site_id int NOT NULL REFERENCES sites (id),
    state int NOT NULL,
    emails text);
-- GetRapidTasksAndCountsByRapidJobId splits rows at inserted_records.
CREATE TABLE IF NOT EXISTS rapid_tasks (
    id serial PRIMARY KEY,
    rapid_job_id int NOT NULL REFERENCES rapid_jobs (id),
    task_type int NOT NULL,
    status int NOT NULL,
    is_error boolean NOT NULL DEFAULT false,
    inserted_records int NOT NULL DEFAULT 0,
    updated_records int NOT NULL DEFAULT 0,
    deleted_records int NOT NULL DEFAULT 0,
    error_records int NOT NULL DEFAULT 0,
    unchanged_product_count int NOT NULL DEFAULT 0,
    re_enabled_product_count int NOT NULL DEFAULT 0,
    ignored_in_rapid_product_count int NOT NULL DEFAULT 0,
    ignored_search_option_product_count int NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS rapid_product_updates (
    id serial PRIMARY KEY,
    job_id int NOT NULL,
    product_json text NOT NULL,
    product_update_type text,
    status int NOT NULL,
    enabled boolean NOT NULL);
CREATE TABLE IF NOT EXISTS rapid_product_update_jobs (
    id serial PRIMARY KEY,
    rapid_job_id int NOT NULL,
    is_synced boolean NOT NULL,
    enabled boolean NOT NULL);
