// The service worker's template: the application answers ?WCI=RD3&WCE=SW with this file, after
// "const precachingItems = [...]" (serviceWorker.json: the manifest's files, written on the first
// request) and "const cacheName = <the application's guid>".
self.addEventListener("install", function (event) {
  event.waitUntil(caches.open(cacheName).then(function (cache) {
    return cache.addAll(precachingItems.map(function (item) { return item.url; }));
  }));
});

self.addEventListener("activate", function (event) {
  event.waitUntil(caches.keys().then(function (names) {
    return Promise.all(names.filter(function (name) { return name !== cacheName; }).map(function (name) { return caches.delete(name); }));
  }));
});

// The application's own requests go to the server; the cached files answer offline.
self.addEventListener("fetch", function (event) {
  event.respondWith(fetch(event.request).catch(function () {
    return caches.match(event.request);
  }));
});
