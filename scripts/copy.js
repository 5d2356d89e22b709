// Puts the front-end packages' files at the paths that the pages load them from (src/Content, src/Scripts).
const fs = require('fs');
const path = require('path');

const files = {
    'bootstrap/dist': 'Content/bootstrap/dist',
    'jquery-toast-plugin/dist/jquery.toast.min.css': 'Content/vendor/toast-master/css/jquery.toast.css',
    'animate.css/animate.css': 'Content/css/animate.css',
    'bootstrap-datepicker/dist/css/bootstrap-datepicker.min.css': 'Content/vendor/bootstrap-datepicker/bootstrap-datepicker.min.css',
    'bootstrap-datepicker/dist/js/bootstrap-datepicker.min.js': 'Content/vendor/bootstrap-datepicker/bootstrap-datepicker.min.js',
    'bootstrap-datepicker/dist/locales/bootstrap-datepicker.id.min.js': 'Content/vendor/bootstrap-datepicker/bootstrap-datepicker.id.js',
    'eonasdan-bootstrap-datetimepicker/build/css/bootstrap-datetimepicker.min.css': 'Content/vendor/bootstrap-datetimepicker.min.css',
    'toastr/build/toastr.css': 'Content/vendor/toastr/toastr.css',
    'toastr/build/toastr.min.js': 'Content/vendor/toastr/toastr.min.js',
    'nprogress/nprogress.css': 'Content/vendor/nprogress.css',
    'nprogress/nprogress.js': 'Content/vendor/nprogress.js',
    'datatables.net-bs/css/dataTables.bootstrap.css': 'Content/vendor/datatables/datatables-combined.css',
    'datatables.net/js/jquery.dataTables.min.js': 'Content/vendor/datatables/jquery.dataTables.min.js',
    'select2/dist/css/select2.min.css': 'Content/vendor/select2/select2.min.css',
    'select2/dist/js/select2.min.js': 'Content/vendor/select2/select2.min.js',
    'jquery/dist/jquery.min.js': 'Content/vendor/jquery/dist/jquery.min.js',
    'jquery-ui-dist/jquery-ui.min.js': 'Content/vendor/jqueryui/jquery-ui.min.js',
    'jquery.cookie/jquery.cookie.js': 'Content/jquery.cookie.js',
    'typeahead.js/dist/typeahead.bundle.min.js': 'Content/vendor/typeahead/typeahead.bundle.min.js',
    'sweetalert2/dist/sweetalert2.all.min.js': 'Content/vendor/sweetalert2/sweetalert2.all.min.js',
    'signalr/jquery.signalR.min.js': 'Scripts/jquery.signalR-2.3.0.min.js'
};

const root = path.join(__dirname, '..');
for (const [from, to] of Object.entries(files)) {
    fs.cpSync(path.join(root, 'node_modules', from), path.join(root, 'src', to), { recursive: true });
}

// vkbeautify ships as a CommonJS module: the page gets it as the global it was written for.
const vkbeautify = fs.readFileSync(path.join(root, 'node_modules/vkbeautify/index.js'), 'utf8');
fs.writeFileSync(path.join(root, 'src/Content/vkbeautify.js'), '(function (module) {\n' + vkbeautify + '\nwindow.vkbeautify = module.exports;\n})({});\n');
